/*
 * Checks the game's rules in two ways. RuleTests builds bare components on new GameObjects and
 * calls their methods directly, with no level loaded. PlayRuleTests inherits GameTest, so each
 * test fails afterwards if any script logged an error. Each of its tests starts with Play.Level,
 * which resets the shared engine state and seeds Random. It then puts pieces at chosen positions,
 * advances frames with Play.Do or Play.Press, and reads fields and GUI text back. Ship(), Find and
 * Pirates only work after a level is loaded.
 */
using UnityEngine;
using Xunit;

/// <summary>The rules the jobs rest on that need no level.</summary>
public class RuleTests
{
	/// <summary>
	/// Shield 15 takes 10 and is left at 5 while the hull stays at 100. The next 10 uses up the
	/// last 5 of shield, and the other 5 go to the hull, so it drops from 100 to 95.
	/// </summary>
	[Fact]
	public void ShieldsAbsorbDamageFirstAndTheOverflowGoesToTheHull()
	{
		var ship = new GameObject("Ship").AddComponent<ShipControl>();
		ship.hitPoints = 100;
		ship.shieldHP = 15;
		ship.ApplyDamage(10);
		Assert.Equal(5, ship.shieldHP);
		Assert.Equal(100, ship.hitPoints);
		ship.ApplyDamage(10);
		Assert.Equal(0, ship.shieldHP);
		Assert.Equal(95, ship.hitPoints);
	}

	/// <summary>
	/// An Euler z of 0 faces up and z of 90 faces (-1,0,0), so headings turn counterclockwise. The
	/// 217 round trip checks that an angle past 180 comes back as 217 and not as a negative angle.
	/// </summary>
	[Fact]
	public void HeadingsRunCounterclockwiseFromUpAndConvertBothWays()
	{
		var ship = new GameObject("Ship").AddComponent<ShipControl>();
		Vector3 up = ship.QuaternionToUnitVector(Quaternion.Euler(0, 0, 0));
		Vector3 left = ship.QuaternionToUnitVector(Quaternion.Euler(0, 0, 90));
		Assert.True(Vector3.Distance(up, Vector3.up) < 1e-4f);
		Assert.True(Vector3.Distance(left, new Vector3(-1, 0, 0)) < 1e-4f);
		Assert.Equal(0, ship.VectorToZ(Vector3.up), 3);
		Assert.Equal(90, ship.VectorToZ(new Vector3(-1, 0, 0)), 3);
		Assert.Equal(217, ship.VectorToZ(ship.QuaternionToUnitVector(Quaternion.Euler(0, 0, 217))), 2);
	}

	/// <summary>
	/// Only these four points are pinned. At 10, 20 and 40 out of 100 the number is wrapped in a
	/// colour tag, and at 60 it is left plain.
	/// </summary>
	[Theory]
	[InlineData(10, "<color=Red>10</color>/100")]
	[InlineData(20, "<color=Orange>20</color>/100")]
	[InlineData(40, "<color=Yellow>40</color>/100")]
	[InlineData(60, "60/100")]
	public void PercentagesAreColouredInFourBands(float current, string shown)
	{
		var gui = new GameObject("Ship").AddComponent<shipGUI>();
		Assert.Equal(shown, gui.colorizePercentage(current, 100));
	}
}

/// <summary>The rules, branches and error paths under the jobs, in each part of the game.</summary>
public class PlayRuleTests : GameTest
{
	/// <summary>
	/// Each Enemy-tagged object is mapped to its PirateAI, in the order FindGameObjectsWithTag
	/// returns them.
	/// </summary>
	static PirateAI[] Pirates() { return System.Array.ConvertAll(GameObject.FindGameObjectsWithTag("Enemy"), e => e.GetComponent<PirateAI>()); }

	static void MoveAllPiratesAway()
	{
		// Moves every pirate far past the 400 and 500 distances these tests check, so none of them
		// affects targeting or the escape.
		foreach (PirateAI p in Pirates()) p.transform.position = new Vector3(5000, 5000, 0);
	}

	[Fact]
	public void LaserMissesBeyondItsRangeAndSpendsItsAmmo()
	{
		Play.Level("SystemA");
		// The pirate sits 200 to the right. The wait comes first so the click is sent after a
		// frame with the pirate in its new place. The test expects the pirate to keep its 30 hit
		// points while ammo still drops below 93.
		PirateAI pirate = PirateNearShip(new Vector3(200, 0, 0));
		Play.Do("wait", "click " + At(pirate.transform.position));
		Assert.Equal(30, pirate.hitPoints);
		Assert.True(Ship().gunAmmo < 93);
	}

	[Fact]
	public void WavesGrowWithKillsAndNoneComeBeforeTheFirstKill()
	{
		Play.Level("SystemA");
		ShipControl ship = Ship();
		// A pirateTime of 0 makes the wave timer run out on the next frame. With no kills the
		// enemy count stays at 3, and the timer restarts just under 30. With 31 kills the same
		// trigger brings the count to 6.
		ship.pirateTime = 0;
		Play.Do("wait");
		Assert.Equal(3, Count("Enemy"));
		Assert.InRange(ship.pirateTime, 29.9f, 30);
		ship.killedEnemies = 31;
		ship.pirateTime = 0;
		Play.Do("wait");
		Assert.Equal(6, Count("Enemy"));
	}

	[Fact]
	public void EveryTwentiethKillLevelsUpThePiratesOffScreenOnly()
	{
		Play.Level("SystemA");
		ShipControl ship = Ship();
		// Ten extra pirates are placed at x from 3000 to 3450, off screen. The victim and the
		// watcher are placed 100 above and 100 below the ship, on screen.
		for (int i = 0; i < 10; i++) Object.Instantiate(ship.pirateShip, new Vector3(3000 + 50 * i, 0, 0), Quaternion.identity);
		PirateAI victim = Pirates()[0], watcher = Pirates()[1];
		victim.transform.position = ship.transform.position + new Vector3(0, 100, 0);
		watcher.transform.position = ship.transform.position + new Vector3(0, -100, 0);
		Play.Do("wait");
		// At 19 kills, the victim's death makes the 20th. The on-screen watcher stays at level 1,
		// while at least one off-screen pirate goes to level 2 with a maxDist of 500.
		ship.killedEnemies = 19;
		victim.hitPoints = 0;
		Play.Do("wait 2");
		Assert.Equal(20, ship.killedEnemies);
		Assert.Equal(1, watcher.pirateLevel);
		Assert.Contains(Pirates(), p => p.pirateLevel == 2 && p.maxDist == 500);
	}

	[Fact]
	public void TheEscapeIsWonOnlyWithNoPirateWithin400()
	{
		Play.Level("SystemA");
		ShipControl ship = Ship();
		MoveAllPiratesAway();
		// A single pirate at 390 is inside the 400 radius. After the merchant is reported dead,
		// the ship is in getAway but not WIN. Moving the pirate to 410 lets the win happen and
		// stops time. Play.Level puts timeScale back to 1 for the next test.
		Pirates()[0].transform.position = ship.transform.position + new Vector3(390, 0, 0);
		ship.DeadEnemy(GameObject.FindWithTag("Merchant"));
		Play.Do("wait 2");
		Assert.True(ship.getAway);
		Assert.False(ship.WIN);
		Assert.Equal(75, ship.pirateTimeInterval);
		Assert.Equal("DESTROY ALL ENEMIES WITHIN YOUR RADAR TO ESCAPE!!", ship.notification.text);
		Pirates()[0].transform.position = ship.transform.position + new Vector3(410, 0, 0);
		Play.Do("wait");
		Assert.True(ship.WIN);
		Assert.Equal(0, Time.timeScale);
	}

	[Fact]
	public void CollisionsHurtTheShipBySunAndByRamming()
	{
		Play.Level("SystemA");
		ShipControl ship = Ship();
		// A pirate 8 units above collides on the first frame. The test expects the ship's shield
		// at 30 and the pirate at 20 hit points. It then puts the ship at (0,-152), which it
		// treats as inside the sun: shield falls to 0, hull to 50, and the sun warning is shown.
		PirateAI pirate = PirateNearShip(new Vector3(0, 8, 0));
		Play.Do("wait");
		Assert.Equal(30, ship.shieldHP, 0);
		Assert.Equal(20, pirate.hitPoints);
		ship.transform.position = new Vector3(0, -152, 0);
		Play.Do("wait");
		Assert.Equal(0, ship.shieldHP, 0);
		Assert.Equal(50, ship.hitPoints, 0);
		Assert.Equal("Flying into the sun is not advisable.", ship.notification.text);
	}

	[Fact]
	public void FightersAreRefusedShortOfFloratiteAtTwoDronesAndWhileBuilding()
	{
		Play.Level("SystemA");
		ShipControl ship = Ship();
		// 199 is one short of the 200 that a fighter takes from 1000, so nothing is built even
		// after 410 frames. With 1000, two presses charge only once, because the button is hidden
		// while building.
		ship.money = 199;
		Play.Do("key f", "wait 410");
		Assert.Equal(199, ship.money);
		Assert.Equal(0, ship.totalDrones);
		ship.money = 1000;
		Play.Do("key f", "key f");
		Assert.Equal(800, ship.money);
		Assert.Null(Play.Gui("Fighter (f)"));
		Assert.StartsWith("Building Laser Drone", Play.Gui("Building"));
		// With totalDrones forced to 2, the build already under way still finishes and makes 3. A
		// further press is refused and no money is taken.
		ship.totalDrones = 2;
		Play.Do("wait 410", "key f");
		Assert.Equal(800, ship.money);
		Assert.Equal(3, ship.totalDrones);
		Assert.Null(Play.Gui("Fighter (f)"));
	}

	[Fact]
	public void MissilesAreOrderedOnlyForEmptySlotsAndWithEnoughFloratite()
	{
		Play.Level("SystemA");
		ShipControl ship = Ship();
		// Pressing g on the loaded level takes nothing and shows no button. Once the count is 5,
		// the button shows a price of 45.
		Play.Do("key g");
		Assert.Equal(500, ship.money);
		Assert.Equal(0, ship.missileOrder);
		Assert.Null(Play.Gui("Missles (g)"));
		ship.missileCount = 5;
		Play.Do("wait");
		Assert.NotNull(Play.Gui("Missles (g) <color=green>45</color>"));
		ship.money = 44;
		Play.Do("key g");
		Assert.Equal(0, ship.missileOrder);
		// 45 buys the 3 missing missiles at 15 each, which leaves 0. After 400 frames the count is
		// 8 and the order is cleared. Press throws KeyNotFoundException if the button is not
		// drawn.
		ship.money = 45;
		Play.Press("Missles (g)");
		Assert.Equal(3, ship.missileOrder);
		Assert.Equal(0, ship.money);
		Play.Do("wait 400");
		Assert.Equal(8, ship.missileCount);
		Assert.Equal(0, ship.missileOrder);
	}

	[Theory]
	[InlineData("Fighters", 600)]
	[InlineData("Heal/Build", 400)]
	[InlineData("Shield Charge", 400)]
	[InlineData("Laser Charge", 300)]
	public void EachUpgradeRaisesItsSystemAndItsPrice(string button, int price)
	{
		Play.Level("SystemA");
		ShipControl ship = Ship();
		// A drone is attached so the Fighters case has drone1 to check its material. The money
		// equals the price, so a purchase leaves exactly 0, and the old red price label must no
		// longer be drawn.
		ship.AttachDrone(-1);
		ship.money = price;
		Play.Press(button);
		Assert.Equal(0, ship.money);
		Assert.Null(Play.Gui(button + " <color=red>" + price));
		switch (button)
		{
			case "Fighters":
				Assert.Equal(1, ship.droneLevel);
				Assert.Equal(19, ship.droneMaxHP);
				Assert.Equal("Fighter Level 1", ship.drone1.renderer.materials[1].name);
				break;
			case "Heal/Build": Assert.Equal(1.2f, ship.fabrication, 4); break;
			case "Shield Charge": Assert.Equal(60, ship.maxShieldsHP); break;
			case "Laser Charge": Assert.Equal(120, ship.gunAmmoMax); break;
		}
	}

	[Fact]
	public void WithEverySystemOffNoPowerFlows()
	{
		Play.Level("SystemA");
		ShipControl ship = Ship();
		// The hull starts at 50 so any repair over the 50 frames would change it. Keys 1 to 4
		// switch off the four systems, and each one shows a Disabled By label.
		ship.hitPoints = 50;
		Play.Do("key 1", "key 2", "key 3", "key 4");
		float hull = ship.hitPoints;
		Play.Do("wait 50");
		Assert.Equal(hull, ship.hitPoints);
		Assert.Equal(4, Engine.Gui.FindAll(c => c.Text.Contains("Disabled By")).Count);
	}

	[Fact]
	public void MissilesTakeTheMerchantWhenItIsTheOnlyShipNear()
	{
		Play.Level("SystemA");
		ShipControl ship = Ship();
		MoveAllPiratesAway();
		MerchantAI merchant = Play.Find<MerchantAI>("Merchant");
		// With no missiles, left shift fires nothing. With one missile and only the merchant 120
		// away, the missile locks onto the merchant. The hit costs the merchant 14 of its 230 hit
		// points and sets distressed.
		Play.Do("key left shift", "wait 80");
		Assert.Equal(0, Count("Missle"));
		ship.missileCount = 1;
		merchant.transform.position = ship.transform.position + new Vector3(0, 120, 0);
		Play.Do("key left shift", "wait 55");
		Assert.Equal(merchant.gameObject, GameObject.FindWithTag("Missle").GetComponent<MissileAI>().target);
		Play.Do("wait 300");
		Assert.Equal(230 - 14, merchant.hitPoints);
		Assert.True(merchant.distressed);
	}

	[Fact]
	public void AMissileWhoseLockedTargetDiesBlowsUp()
	{
		Play.Level("SystemA");
		ShipControl ship = Ship();
		PirateAI pirate = PirateNearShip(new Vector3(300, 0, 0));
		ship.missileCount = 1;
		// A right click at the pirate's screen point picks it as the target before firing.
		// Destroying the pirate while the missile is in flight removes the missile within two
		// frames.
		Play.Do("rclick " + At(pirate.transform.position), "key left shift", "wait 55");
		Object.Destroy(pirate.gameObject);
		Play.Do("wait 2");
		Assert.Equal(0, Count("Missle"));
	}

	[Fact]
	public void MerchantSteersTowardThePointClearOfTheSun()
	{
		Play.Level("SystemA");
		MoveAllPiratesAway();
		MerchantAI merchant = Play.Find<MerchantAI>("Merchant");
		// The straight line from (0,-700) to (300,700) passes the sun, so SunCheck sets interrupt.
		// After 50 frames the heading must lie within 3 degrees of the direction to
		// overrideTarget, tested as a dot product above cos 3°.
		var goal = new GameObject("Goal");
		goal.transform.position = new Vector3(300, 700, 0);
		merchant.target = goal;
		merchant.transform.position = new Vector3(0, -700, 0);
		merchant.rigidbody.velocity = Vector3.zero;
		merchant.SunCheck();
		Assert.True(merchant.interrupt);
		Play.Do("wait 50");
		Vector3 heading = merchant.QuaternionToUnitVector(merchant.transform.rotation);
		Assert.True(Vector3.Dot(heading, (merchant.overrideTarget - merchant.transform.position).normalized) > Mathf.Cos(3 * Mathf.Deg2Rad));
	}

	[Fact]
	public void PiratesLoseInterestBeyondTheirRangeAndDieInTheSun()
	{
		Play.Level("SystemA");
		ShipControl ship = Ship();
		// At 300 below the ship the pirate is interested; at 420 it drops interest and its target.
		// At (0,140) it dies in the sun, which counts as a kill but drops no Floratite.
		PirateAI pirate = PirateNearShip(new Vector3(0, -300, 0));
		Play.Do("wait");
		Assert.True(pirate.interested);
		pirate.transform.position = ship.transform.position + new Vector3(0, -420, 0);
		Play.Do("wait");
		Assert.False(pirate.interested);
		Assert.Null(pirate.target);
		pirate.transform.position = new Vector3(0, 140, 0);
		Play.Do("wait");
		Assert.True(pirate == null);
		Assert.Equal(1, ship.killedEnemies);
		Assert.Equal(0, Count("Flouratite"));
	}

	[Fact]
	public void DronesLiveAtZeroHitPointsAndComeBackFromBeyondTheLeash()
	{
		Play.Level("SystemA");
		ShipControl ship = Ship();
		// Space launches the attached drone. At 0 hit points it is still alive a frame later.
		// Placed 450 out with a pirate at 350, it goes back to the ship instead of the pirate.
		ship.AttachDrone(-1);
		Play.Do("key space", "wait 5");
		DroneAI drone = Play.Find<DroneAI>("Drone");
		drone.hitPoints = 0;
		Play.Do("wait");
		Assert.True(drone != null);
		PirateAI pirate = PirateNearShip(new Vector3(0, 350, 0));
		drone.transform.position = ship.transform.position + new Vector3(0, 450, 0);
		Play.Do("wait");
		Assert.Equal(ship.gameObject, drone.target);
	}

	[Fact]
	public void FloratiteThatHitsTheSunIsLost()
	{
		Play.Level("SystemA");
		ShipControl ship = Ship();
		// Ore at (0,150) is gone within two frames, and money stays at its starting 500.
		DropOre(new Vector3(0, 150, 0));
		Play.Do("wait 2");
		Assert.Equal(0, Count("Flouratite"));
		Assert.Equal(500, ship.money);
	}

	[Fact]
	public void TutorialStepsWaitingOnTabIgnoreNextStepButOthersTakeIt()
	{
		Play.Level("Tutorial");
		TutorialShipControl ship = Play.Find<TutorialShipControl>("Ship");
		Play.Press("Next Step");
		Play.Do("wait");
		Assert.StartsWith("During this tutorial", ship.notification.text);
		// After the two tab presses, Next Step moves on. The new step's text is shown and the
		// health-regen flag is still off.
		Play.Do("key tab", "key tab");
		Play.Press("Next Step");
		Play.Do("wait");
		Assert.StartsWith("Notice that in the upper left corner", ship.notification.text);
		Assert.False(ship.GUIscript.healthRegenBool);
	}

	[Fact]
	public void DronesHitWithTheDamageOfTheirLevel()
	{
		Play.Level("SystemA");
		ShipControl ship = Ship();
		ship.AttachDrone(-1);
		// At drone level 1, the test waits up to 500 frames for the first change in the 1000 hit
		// points and expects exactly 8 damage. The tutorial check sets dronesLaunched directly and
		// expects the same 8.
		ship.droneLevel = 1;
		PirateAI pirate = PirateNearShip(new Vector3(0, 200, 0));
		pirate.hitPoints = 1000;
		Play.Do("key space");
		for (int i = 0; i < 500 && pirate.hitPoints == 1000; i++) Play.Do("wait");
		Assert.Equal(1000 - 8, pirate.hitPoints);
		Play.Level("Tutorial");
		TutorialShipControl tutorialShip = Play.Find<TutorialShipControl>("Ship");
		tutorialShip.AttachDrone(-1);
		tutorialShip.droneLevel = 1;
		tutorialShip.dronesLaunched = true;
		var tutorialPirate = ((GameObject)Object.Instantiate(tutorialShip.pirateShip, new Vector3(0, 200, 0), Quaternion.identity)).GetComponent<TutorialPirateAI>();
		Play.Do("wait");
		tutorialPirate.hitPoints = 1000;
		for (int i = 0; i < 500 && tutorialPirate.hitPoints == 1000; i++) Play.Do("wait");
		Assert.Equal(1000 - 8, tutorialPirate.hitPoints);
	}

	[Fact]
	public void PiratesDieAtZeroHitPointsIdleOrOutOfRange()
	{
		Play.Level("SystemA");
		// A pirate 1000 away with 0 hit points still dies on the next frame. In the tutorial, both
		// the near and the far pirate die, and the level ends with six Floratite pieces in all.
		PirateAI pirate = PirateNearShip(new Vector3(0, 1000, 0));
		pirate.hitPoints = 0;
		Play.Do("wait");
		Assert.True(pirate == null);
		Play.Level("Tutorial");
		TutorialShipControl ship = Play.Find<TutorialShipControl>("Ship");
		var near = (GameObject)Object.Instantiate(ship.pirateShip, new Vector3(0, 200, 0), Quaternion.identity);
		var far = (GameObject)Object.Instantiate(ship.pirateShip, new Vector3(0, 1000, 0), Quaternion.identity);
		Play.Do("wait");
		near.GetComponent<TutorialPirateAI>().hitPoints = 0;
		far.GetComponent<TutorialPirateAI>().hitPoints = 0;
		Play.Do("wait 2");
		Assert.True(near == null);
		Assert.True(far == null);
		Assert.Equal(6, Count("Flouratite"));
	}
}
