/*
 * Runs a ship's heads-up panel: each frame it splits an energy budget across fighter repair, hull
 * repair, shield recharge and laser ammo, applies that regeneration to the shared
 * TutorialShipControl values, and handles fighter building, missile restocking and upgrade
 * purchases. Update does all the simulation, and OnGUI only draws and records clicks. Upgrade
 * clicks in OnGUI raise flags that the next Update consumes, so money is only spent inside Update.
 * Layout is authored for a 1600x900 reference screen and rescaled into the scaled fields whenever
 * OnGUI notices that the screen size has changed.
 */
using System;
using UnityEngine;

[Serializable]
public class TutorialShipGUI : MonoBehaviour
{
	/// <summary>
	/// Object whose renderer material alpha is rewritten every Update to show shield strength and a
	/// fading flash after each hit.
	/// </summary>
	public GameObject shields;

	/// <summary>
	/// Shared ship state that this panel reads for its bars and writes to for regeneration,
	/// clamping, money and upgrades.
	/// </summary>
	public TutorialShipControl control;

	/// <summary>
	/// Share of the energy budget for this system, from 0 to 1: 1/numActiveSystems when the system
	/// is switched on and has work, otherwise 0. It is recomputed every Update.
	/// </summary>
	public float fighterRegenPower;

	public float healthRegenPower;

	public float shieldsRegenPower;

	public float gunRegenPower;

	/// <summary>
	/// Number of systems that are switched on and have work, counted at the end of the previous
	/// Update's task checks. Update raises 0 to 1 before dividing by it.
	/// </summary>
	private int numActiveSystems = 4;

	/// <summary>
	/// Pilot switches for each system, flipped by keys 1 to 4 or by the panel buttons. A
	/// switched-off system gets zero power even when it has work.
	/// </summary>
	public bool fighterRegenBool = true;

	public bool healthRegenBool = true;

	public bool shieldsRegenBool = true;

	public bool gunRegenBool = true;

	/// <summary>
	/// True while the matching system has something to do (damage to repair, shield or ammo below
	/// its maximum, or a fighter being built). A system with no task gets no energy, so its share
	/// goes to the others.
	/// </summary>
	private bool fighterRegenHasTask = true;

	private bool healthRegenHasTask = true;

	private bool shieldsHasTask = true;

	private bool gunHasTask = true;

	/// <summary>
	/// Regeneration per second at full power and a fabrication factor of 1. For example, shields at
	/// half power gain 2.5 * 0.5 = 1.25 per second.
	/// </summary>
	public float regenDroneHealthMultplier = 1.8f;

	public float regenHealthMultplier = 1.5f;

	public float regenShieldMultplier = 2.5f;

	public float regenAmmoMultplier = 9.0f;

	/// <summary>
	/// Fighter build state: timeBuilding accumulates powered seconds toward
	/// timeToBuildLaserFighter, and percentFighterBuilt is their ratio, used for the progress bar.
	/// </summary>
	private bool currentlyBuilding;

	private float timeBuilding;

	private int typeFighterBuilding;

	private float percentFighterBuilt;

	/// <summary>
	/// Scales drone repair: 0 while a fighter is being built, 0.5 when both docked drones are
	/// damaged, and 1 otherwise.
	/// </summary>
	private float numDroneHealingMulti;

	/// <summary>
	/// Powered seconds that a build needs. At 0.5 fighter power and fabrication 1, a build takes 16
	/// real seconds.
	/// </summary>
	public float timeToBuildLaserFighter = 8.0f;

	/// <summary>
	/// True when the missile count plus missiles already ordered is below missileMax. This gates
	/// the restock button and fabricateMissles.
	/// </summary>
	private bool canBuildMissles;

	/// <summary>
	/// Each upgrade has a current cost, a step added after every purchase, a purchase count and a
	/// cap. For example, the gun costs 300, then 500, then 700, and up to five purchases are
	/// allowed.
	/// </summary>
	public int missileUpgradeCost = 500;

	private int missileAddedCost = 250;

	private int missileUpgradeTimes;

	private int maxmissileUpgrade = 3;

	public int fighterUpgradeCost = 600;

	private int fighterAddedCost = 400;

	private int fighterUpgradeTimes;

	private int maxFighterUpgrade = 3;

	public int gunUpgradeCost = 300;

	private int gunAddedCost = 200;

	private int gunUpgraededTimes;

	private int maxGunUpgrade = 5;

	public int shieldUpgradeCost = 400;

	private int shieldAddedCost = 300;

	private int shieldUpgradeTimes;

	private int maxShieldUpgrade = 5;

	public int fabricationUpgradeCost = 400;

	private int fabricationAddedCost = 300;

	private int fabricationUpgradeTimes;

	private int maxFabricationUpgrade = 5;

	/// <summary>
	/// Set by upgrade buttons in OnGUI and cleared by Update, which is where the purchase and money
	/// checks actually happen.
	/// </summary>
	private bool upgradeMissileFlag;

	private bool upgradeFighterFlag;

	private bool upgradeShieldFlag;

	private bool upgradeFabricationFlag;

	private bool upgradeGunFlag;

	public int fighterCost = 200;

	public int missleCost = 15;

	/// <summary>
	/// Reset at the start of every OnGUI pass and set when the cursor lies over any control in the
	/// panel during that pass.
	/// </summary>
	public bool mouseOver;

	private float lastTimeButtonPressed;

	public int fighterBuildTypeSelection;

	public string[] fighterList = { "Laser" };

	/// <summary>
	/// Reference resolution for which every INIT value is written. scrX and scrY map INIT values to
	/// the current screen.
	/// </summary>
	private int defWidth = 1600;

	private int defHeight = 900;

	/// <summary>
	/// INIT fields hold reference-resolution values, and the matching fields without that prefix
	/// hold values scaled to the current screen by UpdateScreenSize.
	/// </summary>
	private int INITtopRightXSlid = 25;

	private int INITsliderHeight = 35;

	private int INITsliderWidth = 200;

	private int INITtextBumper = 10;

	private int INITbuttonWidth = 125;

	private int topRightXSlid;

	private int sliderHeight;

	private int sliderWidth;

	private int textBumper;

	private int buttonWidth;

	private int INITtopRightXUpgrade;

	private int INITupgradeButtonHeight = 40;

	private int INITupgradeButtonWidth = 170;

	private int INITbuttonBumper;

	private int topRightXUpgrade;

	private int upgradeButtonHeight;

	private int upgradeButtonWidth;

	private int buttonBumper;

	/// <summary>
	/// Bar sizes in reference pixels. The energy bars and the drone bars reuse sizeHealth for their
	/// clip width and height.
	/// </summary>
	private Vector2 INITsizeHealth = new Vector2(200f, 30f);

	private Vector2 INITsizeShields = new Vector2(200f, 30f);

	private Vector2 INITsizeGunAmmo = new Vector2(200f, 30f);

	private Vector2 sizeHealth;

	private Vector2 sizeShields;

	private Vector2 sizeGunAmmo;

	private Vector2 INITposHealth;

	private Vector2 INITposShields;

	private Vector2 INITposGunAmmo;

	private Vector2 INITposDrone1;

	private Vector2 INITposDrone2;

	private Vector2 posHealth;

	private Vector2 posShields;

	private Vector2 posGunAmmo;

	private Vector2 posDrone1;

	private Vector2 posDrone2;

	private int sizeAmmoInitX;

	private float healthBarDisplay;

	private float shieldsBarDisplay;

	private float ammoBarDisplay;

	public Texture2D barEmpty;

	public Texture2D healthBarFull;

	public Texture2D shieldsBarFull;

	public Texture2D ammoBarFull;

	public Texture2D buildingBar;

	public Texture2D energyBars;

	public Texture2D droneBarEmpty;

	public Texture2D droneBombGrowthTexture;

	private bool droneBombGrowth;

	/// <summary>
	/// Screen size seen at the last OnGUI check. A difference from the current size triggers a
	/// rescale.
	/// </summary>
	private int lastHeight;

	private int lastWidth;

	private string floratiteText = string.Empty;

	private GUIStyle style;

	/// <summary>
	/// Shield visual state: lastShieldHealth is compared each frame to detect a drop, and
	/// lastHitTime marks when the hit flash started.
	/// </summary>
	private float currShieldAlpha;

	private bool justHit;

	private float lastHitTime;

	private float lastShieldHealth;

	/// <summary>
	/// Alpha values on a 0 to 255 scale, divided by 255 when applied. hitTimeOutSec is how long the
	/// hit flash lasts.
	/// </summary>
	public float hitShieldAlpha = 125f;

	public float idleShieldAlpha = 15f;

	public float hitTimeOutSec = 0.65f;

	/// <summary>
	/// Copies the reference values into the scaled fields, so that the layout is correct for a
	/// 1600x900 screen before any rescale.
	/// </summary>
	public TutorialShipGUI()
	{
		topRightXSlid = INITtopRightXSlid;
		sliderHeight = INITsliderHeight;
		sliderWidth = INITsliderWidth;
		textBumper = INITtextBumper;
		buttonWidth = INITbuttonWidth;
		// Upgrade column sits 200 reference pixels from the right edge, at x = 1400.
		INITtopRightXUpgrade = defWidth - 200;
		topRightXUpgrade = INITtopRightXUpgrade;
		upgradeButtonHeight = INITupgradeButtonHeight;
		upgradeButtonWidth = INITupgradeButtonWidth;
		buttonBumper = INITbuttonBumper;
		sizeHealth = INITsizeHealth;
		sizeShields = INITsizeShields;
		sizeGunAmmo = INITsizeGunAmmo;
		// Status bars stack upward from the bottom-left: health at y 853, shields at y 817, laser
		// ammo at y 780. The drone bars sit on the right at x 1600 - 200 - 30 = 1370.
		INITposHealth = new Vector2(30f, defHeight - 47);
		INITposShields = new Vector2(30f, defHeight - 83);
		INITposGunAmmo = new Vector2(30f, defHeight - 120);
		INITposDrone1 = new Vector2(defWidth - sizeHealth.x - 30f, defHeight - 83);
		INITposDrone2 = new Vector2(defWidth - sizeHealth.x - 30f, defHeight - 47);
		posHealth = INITposHealth;
		posShields = INITposShields;
		posGunAmmo = INITposGunAmmo;
		posDrone1 = INITposDrone1;
		posDrone2 = INITposDrone2;
		// Starting at the reference size means that a 1600x900 screen never triggers
		// UpdateScreenSize, so the font keeps the size 16 set in Start.
		lastHeight = defHeight;
		lastWidth = defWidth;
	}

	/// <summary>
	/// Rescales every layout field from its INIT value and picks a font size by resolution. It uses
	/// style, so it must not run before Start has created it.
	/// </summary>
	public virtual void UpdateScreenSize()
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
		// Any width of 1280 or less, or any height under 500, gives 14. Otherwise a screen below
		// 1600x900 in either dimension gives 16, and anything else gives 18.
		if (Screen.width <= 1280 || Screen.height < 500)
		{
			style.fontSize = 14;
		}
		else if (Screen.width < 1600 || Screen.height < 900)
		{
			style.fontSize = 16;
		}
		else
		{
			style.fontSize = 18;
		}
	}

	/// <summary>
	/// Called at the top of every OnGUI. It rescales only when the size differs from the last
	/// check, then records the current size.
	/// </summary>
	public virtual void CheckScreenSizeChange()
	{
		if (lastHeight != Screen.height || lastWidth != Screen.width)
		{
			UpdateScreenSize();
		}
		lastHeight = Screen.height;
		lastWidth = Screen.width;
	}

	/// <summary>
	/// Proportional mapping truncated to int. For example, a 200-pixel slider on a 1280-wide screen
	/// becomes (int)(200 / 1600 * 1280) = 160.
	/// </summary>
	public virtual int scrX(float x)
	{
		return (int)(x / defWidth * Screen.width);
	}

	public virtual int scrY(float y)
	{
		return (int)(y / defHeight * Screen.height);
	}

	/// <summary>
	/// Formats "current/max" as whole numbers and colours the current value by its ratio: below 0.2
	/// red, below 0.4 orange, below 0.6 yellow, otherwise plain. For example, 30/100 has ratio 0.3
	/// and shows orange.
	/// </summary>
	public virtual string colorizePercentage(float curr, float max)
	{
		float ratio = curr / max;
		string text;
		if (ratio < 0.2f)
		{
			text = "<color=Red>" + curr.ToString("#0.") + "</color>/" + max.ToString("##.");
		}
		else if (ratio < 0.4f)
		{
			text = "<color=Orange>" + curr.ToString("#0.") + "</color>/" + max.ToString("##.");
		}
		else if (ratio < 0.6f)
		{
			text = "<color=Yellow>" + curr.ToString("#0.") + "</color>/" + max.ToString("##.");
		}
		else
		{
			text = curr.ToString("#0.") + "/" + max.ToString("##.");
		}
		return text;
	}

	/// <summary>
	/// Shows a price in green when control.money covers it and in red otherwise. It only reads
	/// money and never spends it.
	/// </summary>
	public virtual string colorizeMoneyBuy(int sourceAmount)
	{
		string text;
		if (control.money >= sourceAmount)
		{
			text = "<color=green>" + sourceAmount.ToString("##.") + "</color>";
		}
		else
		{
			text = "<color=red>" + sourceAmount.ToString("##.") + "</color>";
		}
		return text;
	}

	/// <summary>
	/// Creates the shared label style used by every GUI.Label and UpdateScreenSize. Start runs
	/// before the first OnGUI, so style exists by the time a rescale can happen.
	/// </summary>
	public virtual void Start()
	{
		style = new GUIStyle();
		style.fontSize = 16;
		style.normal.textColor = Color.white;
		// Seeds the shield baseline so that the first Update does not see a spurious drop.
		lastShieldHealth = control.shieldHP;
		sizeAmmoInitX = (int)sizeGunAmmo.x;
	}

	/// <summary>
	/// Per-frame simulation, in this order: bar ratios, energy shares, task detection, key input,
	/// shield visuals, building, regeneration and clamping, then deferred upgrade purchases.
	/// </summary>
	public virtual void Update()
	{
		// Fill ratios for the bottom-left bars. For example, 45 hit points of 60 gives 0.75 of the
		// bar width.
		healthBarDisplay = control.hitPoints / control.maxHP;
		shieldsBarDisplay = control.shieldHP / control.maxShieldsHP;
		ammoBarDisplay = control.gunAmmo / control.gunAmmoMax;

		// Guards the divisions below when the previous frame counted no active systems.
		if (numActiveSystems == 0)
		{
			numActiveSystems = 1;
		}
		// Shares are computed from the count that the previous Update produced, before this
		// frame's task checks and recount below.
		fighterRegenPower = (fighterRegenBool && fighterRegenHasTask) ? 1f / numActiveSystems : 0f;
		healthRegenPower = (healthRegenBool && healthRegenHasTask) ? 1f / numActiveSystems : 0f;
		shieldsRegenPower = (shieldsRegenBool && shieldsHasTask) ? 1f / numActiveSystems : 0f;
		gunRegenPower = (gunRegenBool && gunHasTask) ? 1f / numActiveSystems : 0f;

		// While building, the fighter system always has a task, so it keeps drawing energy to
		// drive the build even when no drone needs repair.
		if (currentlyBuilding)
		{
			fighterRegenHasTask = true;
		}
		else if (control.dockedDrones > 0)
		{
			// Has a task only when at least one drone is docked and below droneMaxHP.
			fighterRegenHasTask = (control.drone1HP < control.droneMaxHP && control.drone1Docked) || (control.drone2HP < control.droneMaxHP && control.drone2Docked);
		}
		else
		{
			fighterRegenHasTask = false;
		}
		healthRegenHasTask = control.hitPoints < control.maxHP;
		shieldsHasTask = control.shieldHP < control.maxShieldsHP;
		gunHasTask = control.gunAmmo < control.gunAmmoMax;
		// Missiles already ordered count against the cap, so a pending order cannot be duplicated.
		canBuildMissles = control.missileCount + control.missileOrder < control.missileMax;

		// Recount for use by the next Update's power split.
		numActiveSystems = 0;
		if (fighterRegenBool && fighterRegenHasTask)
		{
			numActiveSystems++;
		}
		if (healthRegenBool && healthRegenHasTask)
		{
			numActiveSystems++;
		}
		if (shieldsRegenBool && shieldsHasTask)
		{
			numActiveSystems++;
		}
		if (gunRegenBool && gunHasTask)
		{
			numActiveSystems++;
		}

		// Pressing F starts a build only when there are fewer than two drones and no build is in
		// progress. fabricateFighter then checks money.
		if (Input.GetKeyDown("f") && control.totalDrones < 2 && !currentlyBuilding)
		{
			fabricateFighter();
		}
		if (Input.GetKeyDown("g"))
		{
			fabricateMissles();
		}
		if (Input.GetKeyDown(KeyCode.Alpha1))
		{
			fighterRegenBool = !fighterRegenBool;
		}
		if (Input.GetKeyDown(KeyCode.Alpha2))
		{
			healthRegenBool = !healthRegenBool;
		}
		if (Input.GetKeyDown(KeyCode.Alpha3))
		{
			shieldsRegenBool = !shieldsRegenBool;
		}
		if (Input.GetKeyDown(KeyCode.Alpha4))
		{
			gunRegenBool = !gunRegenBool;
		}
		// Key 5 calls control.MoneyGet(500).
		if (Input.GetKeyDown(KeyCode.Alpha5))
		{
			control.MoneyGet(500);
		}

		// Any drop in shieldHP since last frame starts or restarts the hit flash.
		if (control.shieldHP < lastShieldHealth)
		{
			justHit = true;
			lastHitTime = Time.timeSinceLevelLoad;
		}
		if (control.shieldHP > 0f)
		{
			// Idle glow scales with shield fraction. At half shields it is 15 * 0.5 / 255, about
			// 0.03 alpha.
			currShieldAlpha = idleShieldAlpha * (control.shieldHP / control.maxShieldsHP) * (1f / 255f);
		}
		else
		{
			currShieldAlpha = 0f;
		}
		if (justHit)
		{
			// Flash adds alpha that shrinks linearly to zero over hitTimeOutSec. For example, 0.15
			// s after a hit it adds 125 / 255 * (0.65 - 0.15), about 0.25.
			currShieldAlpha += hitShieldAlpha / 255f * (hitTimeOutSec - (Time.timeSinceLevelLoad - lastHitTime));
			if (Time.timeSinceLevelLoad > lastHitTime + hitTimeOutSec)
			{
				justHit = false;
			}
		}
		// Color is a struct, so it is read, its alpha is changed, and it is assigned back to the
		// material.
		Color shieldColor = shields.renderer.material.color;
		shieldColor.a = currShieldAlpha;
		shields.renderer.material.color = shieldColor;
		lastShieldHealth = control.shieldHP;

		if (currentlyBuilding)
		{
			// Build time advances only with fighter power and the fabrication factor, so switching
			// the fighter system off pauses the build.
			timeBuilding += Time.deltaTime * fighterRegenPower * control.fabrication;
			percentFighterBuilt = timeBuilding / timeToBuildLaserFighter;
			// Completion is only checked when selection 0 is chosen. It resets the build, counts
			// one more drone and sends AttachDrone with -1 to this GameObject's components.
			if (fighterBuildTypeSelection == 0 && timeBuilding >= timeToBuildLaserFighter)
			{
				timeBuilding = 0f;
				currentlyBuilding = false;
				control.totalDrones = control.totalDrones + 1;
				gameObject.SendMessage("AttachDrone", -1);
			}
		}

		// Regeneration runs while below the maximum. The last step can overshoot the maximum, and
		// that overshoot is clamped back on a following frame when the task check fails.
		if (healthRegenHasTask)
		{
			control.hitPoints = control.hitPoints + Time.deltaTime * healthRegenPower * regenHealthMultplier * control.fabrication;
		}
		else if (control.hitPoints > control.maxHP)
		{
			control.hitPoints = control.maxHP;
		}
		if (shieldsHasTask)
		{
			control.shieldHP = control.shieldHP + Time.deltaTime * shieldsRegenPower * regenShieldMultplier;
		}
		else if (control.shieldHP > control.maxShieldsHP)
		{
			control.shieldHP = control.maxShieldsHP;
		}
		if (gunHasTask)
		{
			control.gunAmmo = control.gunAmmo + Time.deltaTime * gunRegenPower * regenAmmoMultplier;
		}
		else if (control.gunAmmo > control.gunAmmoMax)
		{
			control.gunAmmo = control.gunAmmoMax;
		}

		// Shared repair energy is split between the drones: when both docked drones are damaged,
		// each gets half, and during a build neither gets any.
		if (fighterRegenHasTask)
		{
			if (currentlyBuilding)
			{
				numDroneHealingMulti = 0f;
			}
			else if (control.drone1HP < control.droneMaxHP && control.drone1Docked && control.drone2HP < control.droneMaxHP && control.drone2Docked)
			{
				numDroneHealingMulti = 0.5f;
			}
			else
			{
				numDroneHealingMulti = 1f;
			}
			if (control.drone1HP < control.droneMaxHP && control.drone1Docked)
			{
				control.drone1HP = control.drone1HP + Time.deltaTime * fighterRegenPower * regenDroneHealthMultplier * numDroneHealingMulti * control.fabrication;
			}
			if (control.drone2HP < control.droneMaxHP && control.drone2Docked)
			{
				control.drone2HP = control.drone2HP + Time.deltaTime * fighterRegenPower * regenDroneHealthMultplier * numDroneHealingMulti * control.fabrication;
			}
		}
		// Drone health is clamped every frame, whether or not repair ran.
		if (control.drone1HP > control.droneMaxHP)
		{
			control.drone1HP = control.droneMaxHP;
		}
		if (control.drone2HP > control.droneMaxHP)
		{
			control.drone2HP = control.droneMaxHP;
		}

		// Deferred purchases from OnGUI: each flag is cleared first, so a click that fails the cap
		// or money check is simply dropped.
		if (upgradeFighterFlag)
		{
			upgradeFighterFlag = false;
			if (fighterUpgradeTimes < maxFighterUpgrade && control.money >= fighterUpgradeCost)
			{
				fighterUpgradeTimes++;
				control.money = control.money - fighterUpgradeCost;
				fighterUpgradeCost += fighterAddedCost;
				gameObject.SendMessage("PerformUpgrade");
			}
		}
		if (upgradeGunFlag)
		{
			upgradeGunFlag = false;
			// A gun upgrade raises the ammo cap by 20 and the ammo regeneration rate by 20%. After
			// five purchases the rate is 9 * 1.2^5, about 22.4.
			if (gunUpgraededTimes < maxGunUpgrade && control.money >= gunUpgradeCost)
			{
				gunUpgraededTimes++;
				control.money = control.money - gunUpgradeCost;
				gunUpgradeCost += gunAddedCost;
				control.gunAmmoMax = control.gunAmmoMax + 20;
				regenAmmoMultplier *= 1.2f;
			}
		}
		if (upgradeShieldFlag)
		{
			upgradeShieldFlag = false;
			if (shieldUpgradeTimes < maxShieldUpgrade && control.money >= shieldUpgradeCost)
			{
				shieldUpgradeTimes++;
				control.money = control.money - shieldUpgradeCost;
				shieldUpgradeCost += shieldAddedCost;
				control.maxShieldsHP = control.maxShieldsHP + 20;
			}
		}
		if (upgradeFabricationFlag)
		{
			upgradeFabricationFlag = false;
			if (fabricationUpgradeTimes < maxFabricationUpgrade && control.money >= fabricationUpgradeCost)
			{
				fabricationUpgradeTimes++;
				control.money = control.money - fabricationUpgradeCost;
				fabricationUpgradeCost += fabricationAddedCost;
				// Fabrication multiplies hull repair, drone repair and build speed, and it
				// compounds by 20% on each purchase.
				control.fabrication = control.fabrication * 1.2f;
			}
		}
		if (upgradeMissileFlag)
		{
			upgradeMissileFlag = false;
			if (missileUpgradeTimes < maxmissileUpgrade && control.money >= missileUpgradeCost)
			{
				missileUpgradeTimes++;
				control.money = control.money - missileUpgradeCost;
				missileUpgradeCost += missileAddedCost;
				control.missileMax = control.missileMax + 2;
				// Besides raising the cap by 2, it orders 2 missiles, so the new slots count as
				// pending.
				control.missileOrder = control.missileOrder + 2;
			}
		}
	}

	/// <summary>
	/// Draws the panel and turns clicks into toggles, flags or fabrication calls. Unity can call it
	/// several times per frame, so it should keep only idempotent state changes.
	/// </summary>
	public virtual void OnGUI()
	{
		CheckScreenSizeChange();
		mouseOver = false;

		Rect energyLabelRect = new Rect(topRightXSlid, sliderHeight * 2, sliderWidth, scrY(30f));
		GUI.Label(energyLabelRect, "<b>S</b>ystem <b>E</b>nergy", style);

		Rect fighterEnergyRect = new Rect(topRightXSlid, sliderHeight * 3, sliderWidth, scrY(30f));
		// Input.mousePosition measures y from the bottom while GUI rects measure y from the top,
		// so y is flipped before the hit test.
		if (fighterEnergyRect.Contains(new Vector3(Input.mousePosition.x, Screen.height - Input.mousePosition.y, 0f)))
		{
			MouseOver();
		}
		if (!fighterRegenBool)
		{
			GUI.Label(fighterEnergyRect, " <color=red>Disabled By <i>Pilot</i></color> ", style);
		}
		else if (!fighterRegenHasTask)
		{
			GUI.Label(fighterEnergyRect, "<color=yellow>Fighter Fully Healed</color>", style);
		}
		else
		{
			// The inner group clips a full-width energy texture to width times power, so at 1/3
			// power only the left third shows.
			GUI.BeginGroup(fighterEnergyRect);
			GUI.Box(new Rect(0f, 0f, fighterEnergyRect.width, fighterEnergyRect.height), barEmpty);
			GUI.BeginGroup(new Rect(0f, 0f, sizeHealth.x * fighterRegenPower, sizeHealth.y));
			GUI.DrawTexture(new Rect(0f, 0f, sizeHealth.x, sizeHealth.y), energyBars, ScaleMode.StretchToFill, true);
			GUI.EndGroup();
			GUI.EndGroup();
		}
		Rect fighterButtonRect = new Rect(topRightXSlid + sliderWidth + textBumper, sliderHeight * 3 - scrY(5f), buttonWidth, scrY(30f));
		if (fighterButtonRect.Contains(new Vector3(Input.mousePosition.x, Screen.height - Input.mousePosition.y, 0f)))
		{
			MouseOver();
		}
		// The buttons toggle the same switches as keys 1 to 4. Energy rows sit at sliderHeight
		// times 3 to 6, which is y 105 to 210 at reference size, with buttons at x 235.
		if (GUI.Button(fighterButtonRect, "Fighter Health (1)"))
		{
			fighterRegenBool = !fighterRegenBool;
		}

		Rect healthEnergyRect = new Rect(topRightXSlid, sliderHeight * 4, sliderWidth, scrY(30f));
		if (healthEnergyRect.Contains(new Vector3(Input.mousePosition.x, Screen.height - Input.mousePosition.y, 0f)))
		{
			MouseOver();
		}
		if (!healthRegenBool)
		{
			GUI.Label(healthEnergyRect, " <color=red>Disabled By <i>Pilot</i></color> ", style);
		}
		else if (!healthRegenHasTask)
		{
			GUI.Label(healthEnergyRect, "<color=yellow>Ship Fully Healed</color>", style);
		}
		else
		{
			GUI.BeginGroup(healthEnergyRect);
			GUI.Box(new Rect(0f, 0f, healthEnergyRect.width, healthEnergyRect.height), barEmpty);
			GUI.BeginGroup(new Rect(0f, 0f, sizeHealth.x * healthRegenPower, sizeHealth.y));
			GUI.DrawTexture(new Rect(0f, 0f, sizeHealth.x, sizeHealth.y), energyBars, ScaleMode.StretchToFill, true);
			GUI.EndGroup();
			GUI.EndGroup();
		}
		Rect healthButtonRect = new Rect(topRightXSlid + sliderWidth + textBumper, sliderHeight * 4 - scrY(5f), buttonWidth, scrY(30f));
		if (healthButtonRect.Contains(new Vector3(Input.mousePosition.x, Screen.height - Input.mousePosition.y, 0f)))
		{
			MouseOver();
		}
		if (GUI.Button(healthButtonRect, "Ship Health (2)"))
		{
			healthRegenBool = !healthRegenBool;
		}

		Rect shieldsEnergyRect = new Rect(topRightXSlid, sliderHeight * 5, sliderWidth, scrY(30f));
		if (shieldsEnergyRect.Contains(new Vector3(Input.mousePosition.x, Screen.height - Input.mousePosition.y, 0f)))
		{
			MouseOver();
		}
		if (!shieldsRegenBool)
		{
			GUI.Label(shieldsEnergyRect, " <color=red>Disabled By <i>Pilot</i></color> ", style);
		}
		else if (!shieldsHasTask)
		{
			GUI.Label(shieldsEnergyRect, "<color=yellow>Shields Charged</color>", style);
		}
		else
		{
			GUI.BeginGroup(shieldsEnergyRect);
			GUI.Box(new Rect(0f, 0f, shieldsEnergyRect.width, shieldsEnergyRect.height), barEmpty);
			GUI.BeginGroup(new Rect(0f, 0f, sizeHealth.x * shieldsRegenPower, sizeHealth.y));
			GUI.DrawTexture(new Rect(0f, 0f, sizeHealth.x, sizeHealth.y), energyBars, ScaleMode.StretchToFill, true);
			GUI.EndGroup();
			GUI.EndGroup();
		}
		Rect shieldsButtonRect = new Rect(topRightXSlid + sliderWidth + textBumper, sliderHeight * 5 - scrY(5f), buttonWidth, scrY(30f));
		if (shieldsButtonRect.Contains(new Vector3(Input.mousePosition.x, Screen.height - Input.mousePosition.y, 0f)))
		{
			MouseOver();
		}
		if (GUI.Button(shieldsButtonRect, "Shields (3)"))
		{
			shieldsRegenBool = !shieldsRegenBool;
		}

		Rect gunEnergyRect = new Rect(topRightXSlid, sliderHeight * 6, sliderWidth, scrY(30f));
		if (gunEnergyRect.Contains(new Vector3(Input.mousePosition.x, Screen.height - Input.mousePosition.y, 0f)))
		{
			MouseOver();
		}
		if (!gunRegenBool)
		{
			GUI.Label(gunEnergyRect, " <color=red>Disabled By <i>Pilot</i></color> ", style);
		}
		else if (!gunHasTask)
		{
			GUI.Label(gunEnergyRect, "<color=yellow>Weapons Charged</color>", style);
		}
		else
		{
			GUI.BeginGroup(gunEnergyRect);
			GUI.Box(new Rect(0f, 0f, gunEnergyRect.width, gunEnergyRect.height), barEmpty);
			GUI.BeginGroup(new Rect(0f, 0f, sizeHealth.x * gunRegenPower, sizeHealth.y));
			GUI.DrawTexture(new Rect(0f, 0f, sizeHealth.x, sizeHealth.y), energyBars, ScaleMode.StretchToFill, true);
			GUI.EndGroup();
			GUI.EndGroup();
		}
		Rect gunButtonRect = new Rect(topRightXSlid + sliderWidth + textBumper, sliderHeight * 6 - scrY(5f), buttonWidth, scrY(30f));
		if (gunButtonRect.Contains(new Vector3(Input.mousePosition.x, Screen.height - Input.mousePosition.y, 0f)))
		{
			MouseOver();
		}
		if (GUI.Button(gunButtonRect, "Weapons (4)"))
		{
			gunRegenBool = !gunRegenBool;
		}

		// Upgrade buttons are placed by row index times (button height + bumper) minus 10. At
		// reference size the fighter row is at y 70, missiles 110, heal/build 150, shields 190 and
		// laser 230.
		Rect upgradesLabelRect = new Rect(topRightXUpgrade, upgradeButtonHeight, scrX(160f), scrY(40f));
		GUI.Label(upgradesLabelRect, "<b>S</b>ystem <b>U</b>pgrades", style);

		Rect missileUpgradeRect = new Rect(topRightXUpgrade, scrY(-10f) + (upgradeButtonHeight + buttonBumper) * 3, upgradeButtonWidth, upgradeButtonHeight);
		if (missileUpgradeRect.Contains(new Vector3(Input.mousePosition.x, Screen.height - Input.mousePosition.y, 0f)))
		{
			MouseOver();
		}
		// A maxed upgrade replaces its button with a label, so no further flags can be raised from
		// it.
		if (missileUpgradeTimes < maxmissileUpgrade)
		{
			if (GUI.Button(missileUpgradeRect, "Missiles " + colorizeMoneyBuy(missileUpgradeCost)))
			{
				upgradeMissileFlag = true;
			}
		}
		else
		{
			GUI.Label(missileUpgradeRect, "Missiles Fully Upgraded", style);
		}

		Rect fighterUpgradeRect = new Rect(topRightXUpgrade, scrY(-10f) + (upgradeButtonHeight + buttonBumper) * 2, upgradeButtonWidth, upgradeButtonHeight);
		if (fighterUpgradeRect.Contains(new Vector3(Input.mousePosition.x, Screen.height - Input.mousePosition.y, 0f)))
		{
			MouseOver();
		}
		if (fighterUpgradeTimes < maxFighterUpgrade)
		{
			if (GUI.Button(fighterUpgradeRect, "Fighters " + colorizeMoneyBuy(fighterUpgradeCost)))
			{
				upgradeFighterFlag = true;
			}
		}
		else
		{
			GUI.Label(fighterUpgradeRect, "Fighters Fully Upgraded", style);
		}

		Rect fabricationUpgradeRect = new Rect(topRightXUpgrade, scrY(-10f) + (upgradeButtonHeight + buttonBumper) * 4, upgradeButtonWidth, upgradeButtonHeight);
		if (fabricationUpgradeRect.Contains(new Vector3(Input.mousePosition.x, Screen.height - Input.mousePosition.y, 0f)))
		{
			MouseOver();
		}
		if (fabricationUpgradeTimes < maxFabricationUpgrade)
		{
			if (GUI.Button(fabricationUpgradeRect, "Heal/Build " + colorizeMoneyBuy(fabricationUpgradeCost)))
			{
				upgradeFabricationFlag = true;
			}
		}
		else
		{
			GUI.Label(fabricationUpgradeRect, "Healing Fully Upgraded", style);
		}

		Rect shieldUpgradeRect = new Rect(topRightXUpgrade, scrY(-10f) + (upgradeButtonHeight + buttonBumper) * 5, upgradeButtonWidth, upgradeButtonHeight);
		if (shieldUpgradeRect.Contains(new Vector3(Input.mousePosition.x, Screen.height - Input.mousePosition.y, 0f)))
		{
			MouseOver();
		}
		if (shieldUpgradeTimes < maxShieldUpgrade)
		{
			if (GUI.Button(shieldUpgradeRect, "Shield Charge " + colorizeMoneyBuy(shieldUpgradeCost)))
			{
				upgradeShieldFlag = true;
			}
		}
		else
		{
			GUI.Label(shieldUpgradeRect, "Shields Fully Upgraded", style);
		}

		Rect gunUpgradeRect = new Rect(topRightXUpgrade, scrY(-10f) + (upgradeButtonHeight + buttonBumper) * 6, upgradeButtonWidth, upgradeButtonHeight);
		if (gunUpgradeRect.Contains(new Vector3(Input.mousePosition.x, Screen.height - Input.mousePosition.y, 0f)))
		{
			MouseOver();
		}
		if (gunUpgraededTimes < maxGunUpgrade)
		{
			if (GUI.Button(gunUpgradeRect, "Laser Charge " + colorizeMoneyBuy(gunUpgradeCost)))
			{
				upgradeGunFlag = true;
			}
		}
		else
		{
			GUI.Label(gunUpgradeRect, "Laser Fully Upgraded", style);
		}

		droneBombGrowth = control.droneBombGrowth;
		// Growth bar above the missile counter, filled by control.missileRegen as a fraction of
		// 120 scaled pixels.
		Rect missileGrowthRect = new Rect(posDrone2.x + scrX(20f), posDrone2.y - scrY(110f), scrX(120f), scrY(50f));
		if (droneBombGrowth)
		{
			GUI.BeginGroup(missileGrowthRect);
			GUI.BeginGroup(new Rect(0f, 0f, scrX(120f) * control.missileRegen, scrY(50f)));
			GUI.DrawTexture(new Rect(0f, 0f, scrX(120f), scrY(50f)), droneBombGrowthTexture, ScaleMode.StretchToFill, true);
			GUI.EndGroup();
			GUI.EndGroup();
		}

		Rect missileBuildRect = new Rect(topRightXUpgrade, scrY(30f) + (upgradeButtonHeight + buttonBumper) * 7, upgradeButtonWidth, upgradeButtonHeight);
		if (canBuildMissles && !currentlyBuilding)
		{
			if (missileBuildRect.Contains(new Vector3(Input.mousePosition.x, Screen.height - Input.mousePosition.y, 0f)))
			{
				MouseOver();
			}
			// Price covers every missing missile. For example, missileMax 6, order 0 and count 2
			// gives 4 * 15 = 60.
			if (GUI.Button(missileBuildRect, "Missles (g) " + colorizeMoneyBuy((int)(missleCost * (control.missileMax - control.missileOrder - control.missileCount)))))
			{
				fabricateMissles();
			}
		}

		Rect fighterBuildRect = new Rect(topRightXUpgrade, scrY(30f) + (upgradeButtonHeight + buttonBumper) * 8, upgradeButtonWidth, upgradeButtonHeight);
		// While building, the progress bar replaces the build button. The label sits one row above
		// the bar because it lacks the 30-pixel offset.
		if (currentlyBuilding)
		{
			GUI.Label(new Rect(topRightXUpgrade, (upgradeButtonHeight + buttonBumper) * 8, scrX(160f), scrY(40f)), "Building " + fighterList[typeFighterBuilding] + " Drone", style);
			GUI.BeginGroup(fighterBuildRect);
			GUI.Box(new Rect(0f, 0f, fighterBuildRect.width, fighterBuildRect.height), barEmpty);
			GUI.BeginGroup(new Rect(0f, 0f, upgradeButtonWidth * percentFighterBuilt, upgradeButtonHeight));
			GUI.DrawTexture(new Rect(0f, 0f, upgradeButtonWidth, upgradeButtonHeight / 2), buildingBar, ScaleMode.StretchToFill, true);
			GUI.EndGroup();
			GUI.EndGroup();
		}
		else if (control.totalDrones < 2)
		{
			if (fighterBuildRect.Contains(new Vector3(Input.mousePosition.x, Screen.height - Input.mousePosition.y, 0f)))
			{
				MouseOver();
			}
			if (GUI.Button(fighterBuildRect, "Fighter (f) " + colorizeMoneyBuy(fighterCost)))
			{
				fabricateFighter();
			}
		}

		// Bottom-left bars: empty frame, then a fill clipped to its ratio, then a name on the left
		// and colourised "current/max" toward the right.
		GUI.BeginGroup(new Rect(posHealth.x, posHealth.y, sizeHealth.x, sizeHealth.y));
		GUI.Box(new Rect(0f, 0f, sizeHealth.x, sizeHealth.y), barEmpty);
		GUI.BeginGroup(new Rect(0f, 0f, sizeHealth.x * healthBarDisplay, sizeHealth.y));
		GUI.DrawTexture(new Rect(0f, 0f, sizeHealth.x, sizeHealth.y), healthBarFull, ScaleMode.StretchToFill, true);
		GUI.EndGroup();
		GUI.EndGroup();
		GUI.Label(new Rect(posHealth.x + scrX(20f), posHealth.y + scrY(5f), scrX(50f), scrY(20f)), "Health", style);
		GUI.Label(new Rect(posHealth.x + (sizeHealth.x - scrX(80f)), posHealth.y + scrY(5f), scrX(50f), scrY(20f)), colorizePercentage(control.hitPoints, control.maxHP), style);

		GUI.BeginGroup(new Rect(posShields.x, posShields.y, sizeShields.x, sizeShields.y));
		GUI.Box(new Rect(0f, 0f, sizeShields.x, sizeShields.y), barEmpty);
		GUI.BeginGroup(new Rect(0f, 0f, sizeShields.x * shieldsBarDisplay, sizeShields.y));
		GUI.DrawTexture(new Rect(0f, 0f, sizeShields.x, sizeShields.y), shieldsBarFull, ScaleMode.StretchToFill, true);
		GUI.EndGroup();
		GUI.EndGroup();
		GUI.Label(new Rect(posShields.x + scrX(20f), posShields.y + scrY(5f), scrX(50f), scrY(20f)), "Shields", style);
		GUI.Label(new Rect(posShields.x + (sizeShields.x - scrX(80f)), posShields.y + scrY(5f), scrX(50f), scrY(20f)), colorizePercentage(control.shieldHP, control.maxShieldsHP), style);

		GUI.BeginGroup(new Rect(posGunAmmo.x, posGunAmmo.y, sizeGunAmmo.x, sizeGunAmmo.y));
		GUI.Box(new Rect(0f, 0f, sizeGunAmmo.x, sizeGunAmmo.y), barEmpty);
		GUI.BeginGroup(new Rect(0f, 0f, sizeGunAmmo.x * ammoBarDisplay, sizeGunAmmo.y));
		GUI.DrawTexture(new Rect(0f, 0f, sizeGunAmmo.x, sizeGunAmmo.y), ammoBarFull, ScaleMode.StretchToFill, true);
		GUI.EndGroup();
		GUI.EndGroup();
		GUI.Label(new Rect(posGunAmmo.x + scrX(20f), posGunAmmo.y + scrY(5f), scrX(50f), scrY(20f)), "Laser", style);
		GUI.Label(new Rect(posGunAmmo.x + (sizeGunAmmo.x - scrX(80f)), posGunAmmo.y + scrY(5f), scrX(50f), scrY(20f)), colorizePercentage(control.gunAmmo, control.gunAmmoMax), style);

		// Drone bars are drawn only while that drone is docked, and they sit 30 scaled pixels
		// above their base positions.
		if (control.drone1Docked)
		{
			GUI.BeginGroup(new Rect(posDrone1.x, posDrone1.y - scrY(30f), sizeHealth.x, sizeHealth.y));
			GUI.Box(new Rect(0f, 0f, sizeHealth.x, sizeHealth.y), barEmpty);
			GUI.BeginGroup(new Rect(0f, 0f, sizeHealth.x * (control.drone1HP / control.droneMaxHP), sizeHealth.y));
			GUI.DrawTexture(new Rect(0f, 0f, sizeHealth.x, sizeHealth.y), healthBarFull, ScaleMode.StretchToFill, true);
			GUI.EndGroup();
			GUI.EndGroup();
			GUI.Label(new Rect(posDrone1.x + scrX(20f), posDrone1.y - scrY(25f), scrX(50f), scrY(20f)), "<b>D</b>rone 1", style);
			GUI.Label(new Rect(posDrone1.x + (sizeHealth.x - scrX(80f)), posDrone1.y - scrY(25f), scrX(50f), scrY(20f)), colorizePercentage(control.drone1HP, control.droneMaxHP), style);
		}
		if (control.drone2Docked)
		{
			GUI.BeginGroup(new Rect(posDrone2.x, posDrone2.y - scrY(30f), sizeHealth.x, sizeHealth.y));
			GUI.Box(new Rect(0f, 0f, sizeHealth.x, sizeHealth.y), barEmpty);
			GUI.BeginGroup(new Rect(0f, 0f, sizeHealth.x * (control.drone2HP / control.droneMaxHP), sizeHealth.y));
			GUI.DrawTexture(new Rect(0f, 0f, sizeHealth.x, sizeHealth.y), healthBarFull, ScaleMode.StretchToFill, true);
			GUI.EndGroup();
			GUI.EndGroup();
			GUI.Label(new Rect(posDrone2.x + scrX(20f), posDrone2.y - scrY(25f), scrX(50f), scrY(20f)), "<b>D</b>rone 2", style);
			GUI.Label(new Rect(posDrone2.x + (sizeHealth.x - scrX(80f)), posDrone2.y - scrY(25f), scrX(50f), scrY(20f)), colorizePercentage(control.drone2HP, control.droneMaxHP), style);
		}

		GUI.Label(new Rect(posDrone2.x + scrX(20f), posDrone2.y - scrY(100f), scrX(40f), scrY(20f)), "<b>M</b>issiles", style);
		GUI.Label(new Rect(posDrone2.x + (sizeHealth.x - scrX(80f)), posDrone2.y - scrY(100f), scrX(40f), scrY(20f)), colorizePercentage(control.missileCount, control.missileMax), style);

		// Money is shown in green next to the laser bar.
		floratiteText = "<b>F</b>loratite\t<color=green>" + control.money + "</color>";
		GUI.Label(new Rect(posGunAmmo.x + scrX(20f), posGunAmmo.y - scrY(30f), sizeGunAmmo.x + scrX(100f), sizeGunAmmo.y + scrY(200f)), floratiteText, style);
	}

	/// <summary>
	/// Takes fighterCost and starts a build from zero with the current type selection. It also
	/// switches the fighter system on so the build receives energy.
	/// </summary>
	public virtual void fabricateFighter()
	{
		if (control.money >= fighterCost)
		{
			control.money = control.money - fighterCost;
			currentlyBuilding = true;
			timeBuilding = 0f;
			typeFighterBuilding = fighterBuildTypeSelection;
			fighterRegenBool = true;
		}
	}

	public virtual void fabricateMissles()
	{
		// Orders enough missiles to reach missileMax and charges missleCost for each. If money
		// cannot cover the full amount, nothing is ordered.
		if (control.money >= missleCost * (control.missileMax - control.missileOrder - control.missileCount) && canBuildMissles)
		{
			control.money = (int)(control.money - missleCost * (control.missileMax - control.missileOrder - control.missileCount));
			control.missileOrder = (int)(control.missileOrder + (control.missileMax - control.missileOrder - control.missileCount));
		}
	}

	/// <summary>
	/// Called for every control under the cursor, and the flag stays set until the next OnGUI pass
	/// resets it.
	/// </summary>
	public virtual void MouseOver()
	{
		mouseOver = true;
	}
}
