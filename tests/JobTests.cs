/*
 * Plays the game's levels as a player would and checks the results, one xUnit fact per feature.
 * Every test loads a level with Play.Level and drives it with Play.Do command strings or
 * Play.Press on GUI buttons. It then reads Engine.Scene, Engine.Gui and the scripts' public
 * fields. Each assertion sees the state left by the steps before it, so changing a wait can change
 * what is seen. Several tests set hit points, money or positions directly to reach a case without
 * playing up to it.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>One short test a job, played through host/'s levels as a player would.</summary>
public class JobTests : GameTest
{
	/// <summary>
	/// First throws when no object has that exact name, so a renamed object fails the test here.
	/// When names repeat, the earliest object in Engine.Scene wins.
	/// </summary>
	static GameObject Named(string name) { return Engine.Scene.First(g => g.name == name); }


	/// <summary>
	/// Story sets the sun's emission from 100 to 0 and back. The 1920 by 1080 screen scales the
	/// Play button's width and height by 1.2 (175 to 210, 50 to 60). Play.Level runs again because
	/// the Intro and Play presses load other levels.
	/// </summary>
	[Fact]
	public void TitleShowsTheStoryOpensEachLevelAndQuits()
	{
		Play.Level("Title");
		ParticleSystem sun = Named("Sun").GetComponent<ParticleSystem>();
		Assert.Equal(new Rect(200, 37, 175, 50), Play.GuiRect("Play"));
		Play.Press("Story");
		Assert.NotNull(Play.Gui("The Atlas Sector"));
		Assert.Equal(0, sun.emissionRate);
		Play.Press("Story");
		Assert.Null(Play.Gui("The Atlas Sector"));
		Assert.Equal(100, sun.emissionRate);
		Play.Do("screen 1920 1080", "wait");
		Assert.Equal(new Rect(240, 45, 210, 60), Play.GuiRect("Play"));
		Play.Press("Intro");
		Assert.Equal("Intro", Engine.LoadedLevel);
		Play.Level("Title");
		Play.Press("Play");
		Assert.Equal("Tutorial", Engine.LoadedLevel);
		Play.Level("Title");
		Play.Press("Quit");
		Assert.True(Engine.QuitRequested);
	}

	/// <summary>
	/// A precision of 1 rounds both values to one decimal, so a half-faded alpha passes without
	/// matching exactly. The waits add up to 1700 before Title is expected. The second run checks
	/// that a click skips straight there.
	/// </summary>
	[Fact]
	public void IntroFadesItsTextsInTurnAndEndsAtTitle()
	{
		Play.Level("Intro");
		GUIText text = Named("Intro").guiText;
		Play.Do("wait 50");
		Assert.Equal(0.5f, text.material.color.a, 1);
		Assert.StartsWith("Let me tell you", text.text);
		Play.Do("wait 700");
		Assert.Equal("Finders keepers, my ass.", text.text);
		Play.Do("wait 300");
		Assert.StartsWith("I'll spare you the details.", text.text);
		Play.Do("wait 650");
		Assert.Equal("Title", Engine.LoadedLevel);
		Play.Level("Intro");
		Play.Do("click 800 450");
		Assert.Equal("Title", Engine.LoadedLevel);
	}

	/// <summary>
	/// After braking with s, the speed must round to 0 at two decimals. A 3 by 2 pixel drag must
	/// leave the heading unchanged. A 150-pixel drag from (800, 450) to (800, 300) must turn the
	/// ship to z 0 and speed it up along y.
	/// </summary>
	[Fact]
	public void ShipThrustsTurnsSlowsAndFollowsADraggedCourse()
	{
		Play.Level("SystemA");
		ShipControl ship = Ship();
		ParticleSystem exhaust = ship.exhaustEmitter;
		Play.Do("hold w 50");
		Assert.True(ship.transform.position.y > -380);
		Assert.True(exhaust.emissionRate > 1000);
		Play.Do("hold a 20");
		Assert.InRange(ship.transform.rotation.eulerAngles.z, 20, 90);
		Play.Do("hold s 60");
		Assert.Equal(0, ship.rigidbody.velocity.magnitude, 2);
		Assert.Equal(0, exhaust.emissionRate);
		Vector3 heading = ship.transform.rotation.eulerAngles;
		Play.Do("drag 800 450 803 452", "wait 50");
		Assert.Equal(heading.z, ship.transform.rotation.eulerAngles.z, 1);
		Play.Do("drag 800 450 800 300", "wait 150");
		Assert.Equal(0, ship.VectorToZ(ship.QuaternionToUnitVector(ship.transform.rotation)), 0);
		Assert.True(ship.rigidbody.velocity.y > 30);
	}

	/// <summary>
	/// One click on a pirate 100 units along x takes it to 25 hit points and the charge to 92 or
	/// 93. With the charge set to 7, a second click must do no damage.
	/// </summary>
	[Fact]
	public void LaserFiresAtThePointerAndHitsAShipWithinRange()
	{
		Play.Level("SystemA");
		ShipControl ship = Ship();
		PirateAI pirate = PirateNearShip(new Vector3(100, 0, 0));
		Play.Do("click " + At(pirate.transform.position));
		Assert.Equal(25, pirate.hitPoints);
		Assert.InRange(ship.gunAmmo, 92, 93);
		Assert.Contains(Play.Lines, l => l.StartsWith("Origin:"));
		ship.gunAmmo = 7;
		Play.Do("click " + At(pirate.transform.position));
		Assert.Equal(25, pirate.hitPoints);
	}

	/// <summary>
	/// Left shift fires all eight missiles; the tag is spelled Missle as in the game. Key g orders
	/// eight more at 15 each, so money falls by 8 * 15 = 120.
	/// </summary>
	[Fact]
	public void MissilesFireTheWholeStockHomeInAndAreReordered()
	{
		Play.Level("SystemA");
		ShipControl ship = Ship();
		PirateAI pirate = PirateNearShip(new Vector3(0, 150, 0));
		Play.Do("key left shift", "wait 30");
		Assert.Equal(0, ship.missileCount);
		Assert.Equal(8, Count("Missle"));
		Play.Do("wait 200");
		Assert.True(pirate == null);
		Assert.Equal(1, ship.killedEnemies);
		Play.Do("wait 200");
		Assert.Equal(0, Count("Missle"));
		int money = ship.money;
		Play.Do("key g");
		Assert.Equal(8, ship.missileOrder);
		Assert.Equal(money - 8 * 15, ship.money);
		Play.Do("wait 101");
		Assert.Equal(1, ship.missileCount);
	}

	/// <summary>
	/// Key f builds a drone: none is docked after 390 waits, one after 410. Moving the pirate to
	/// (5000, 5000) and pressing space must bring the drone home. A drone at -1 hit points must
	/// lower totalDrones to 0.
	/// </summary>
	[Fact]
	public void DronesAreBuiltLaunchedToFightAndCalledHome()
	{
		Play.Level("SystemA");
		ShipControl ship = Ship();
		Play.Do("key f");
		Assert.Equal(300, ship.money);
		Play.Do("wait 390");
		Assert.Equal(0, ship.dockedDrones);
		Play.Do("wait 20");
		Assert.True(ship.drone1Docked);
		Assert.Equal(1, ship.totalDrones);
		PirateAI pirate = PirateNearShip(new Vector3(0, 200, 0));
		pirate.hitPoints = 1000;
		Play.Do("key space", "wait 500");
		Assert.Equal(1, Count("Drone"));
		Assert.True(pirate.hitPoints < 1000);
		pirate.transform.position = new Vector3(5000, 5000, 0);
		Play.Do("key space", "wait 300");
		Assert.Equal(0, Count("Drone"));
		Assert.True(ship.drone1Docked);
		Play.Do("key space", "wait 5");
		Play.Find<DroneAI>("Drone").hitPoints = -1;
		Play.Do("wait 2");
		Assert.Equal(0, Count("Drone"));
		Assert.Equal(0, ship.totalDrones);
	}

	/// <summary>
	/// With hull at 50 and shields at 10, the power splits 0.5 and 0.5. After key 2 the shields get
	/// all of it, and their button turns them off with 0. A hit of 5 must raise the shield's idle
	/// alpha by more than 0.2.
	/// </summary>
	[Fact]
	public void EnergyIsSharedAmongTheSystemsThatAreOnAndHaveWork()
	{
		Play.Level("SystemA");
		ShipControl ship = Ship();
		shipGUI gui = ship.GUI;
		ship.hitPoints = 50;
		ship.shieldHP = 10;
		Play.Do("wait 3");
		Assert.Equal(0.5f, gui.healthRegenPower);
		Assert.Equal(0.5f, gui.shieldsRegenPower);
		Play.Do("key 2", "wait 2");
		Assert.Equal(1f, gui.shieldsRegenPower);
		Play.Press("Shields (3)");
		Play.Do("wait 2");
		Assert.False(gui.shieldsRegenBool);
		Assert.Equal(0f, gui.shieldsRegenPower);
		Assert.Contains(Engine.Gui, c => c.Text == "<color=Yellow>50</color>/100");
		Assert.NotNull(Play.Gui("<b>F</b>loratite\t<color=green>500</color> | <b>K</b>ills 0"));
		Play.Do("wait 40");
		Material shield = gui.shields.renderer.material;
		float idle = shield.color.a;
		ship.ApplyDamage(5);
		Play.Do("wait");
		Assert.True(shield.color.a > idle + 0.2f);
	}

	/// <summary>
	/// Missile upgrades cost 500, 750 and 1000 in turn. Money goes from 3000 to 3000 - 2250 = 750,
	/// and the max goes from 10 to 14. With only 100 money, a laser upgrade must change nothing.
	/// </summary>
	[Fact]
	public void UpgradesAreBoughtUntilFullAndRefusedWhenShort()
	{
		Play.Level("SystemA");
		ShipControl ship = Ship();
		ship.money = 3000;
		Play.Press("Missiles");
		Assert.Equal(10, ship.missileMax);
		Assert.Equal(2500, ship.money);
		Assert.NotNull(Play.Gui("Missiles <color=green>750</color>"));
		Play.Press("Missiles");
		Play.Press("Missiles");
		Assert.Equal(14, ship.missileMax);
		Assert.NotNull(Play.Gui("Missiles Fully Upgraded"));
		Assert.Equal(3000 - 500 - 750 - 1000, ship.money);
		ship.money = 100;
		Play.Press("Laser Charge");
		Assert.Equal(100, ship.gunAmmoMax);
		Assert.Equal(100, ship.money);
	}

	/// <summary>
	/// A pirate 60 units above must get the shields below 40 within 200 waits. Its death must leave
	/// 3 ore, whose tag is spelled Flouratite. With killedEnemies at 16 and pirateTime at 0, one
	/// wait must add two enemies.
	/// </summary>
	[Fact]
	public void PiratesAttackDropOreWhenKilledAndComeInWaves()
	{
		Play.Level("SystemA");
		ShipControl ship = Ship();
		PirateAI pirate = PirateNearShip(new Vector3(0, 60, 0));
		Play.Do("wait 200");
		Assert.True(ship.shieldHP < 40);
		Assert.True(pirate.interested);
		pirate.hitPoints = 0;
		Play.Do("wait");
		Assert.True(pirate == null);
		Assert.Equal(3, Count("Flouratite"));
		Assert.Equal(1, ship.killedEnemies);
		int before = Count("Enemy");
		ship.killedEnemies = 16;
		ship.pirateTime = 0;
		Play.Do("wait");
		Assert.Equal(before + 2, Count("Enemy"));
	}

	/// <summary>
	/// Ore dropped 30 units away must be collected within 60 waits, leaving money between 522 and
	/// 538.
	/// </summary>
	[Fact]
	public void FloratiteDriftsToTheShipAndPaysOnContact()
	{
		Play.Level("SystemA");
		ShipControl ship = Ship();
		DropOre(ship.transform.position + new Vector3(30, 0, 0));
		Play.Do("wait 60");
		Assert.Equal(0, Count("Flouratite"));
		Assert.InRange(ship.money, 522, 538);
	}

	/// <summary>
	/// Shooting the merchant must bring 7 pirates on top of the 3 already there, all targeting the
	/// ship. Once they are destroyed, the merchant's death must drop 18 to 24 ore and set getAway,
	/// and one wait later WIN.
	/// </summary>
	[Fact]
	public void MerchantCallsForHelpWhenHitAndItsDeathLeadsToTheWin()
	{
		Play.Level("SystemA");
		ShipControl ship = Ship();
		MerchantAI merchant = Play.Find<MerchantAI>("Merchant");
		Play.Do("wait 100");
		Assert.True(merchant.rigidbody.velocity.magnitude > 20);
		merchant.transform.position = ship.transform.position + new Vector3(0, 100, 0);
		Play.Do("click " + At(merchant.transform.position), "wait 200");
		Assert.Equal("WARNING: LARGE NUMBER OF HOSTILE CRAFT INBOUND", ship.notification.text);
		Assert.Equal(3 + 7, Count("Enemy"));
		Assert.All(GameObject.FindGameObjectsWithTag("Enemy"), e => Assert.Equal(ship.gameObject, e.GetComponent<PirateAI>().target));
		foreach (GameObject e in GameObject.FindGameObjectsWithTag("Enemy")) Object.Destroy(e);
		merchant.hitPoints = 0;
		Play.Do("wait");
		Assert.InRange(Count("Flouratite"), 18, 24);
		Assert.True(ship.getAway);
		Play.Do("wait");
		Assert.True(ship.WIN);
		Play.Press("YOU WIN!");
		Assert.Equal("Title", Engine.LoadedLevel);
	}

	/// <summary>
	/// The reticule is counted by its clone name, and exactly one must exist.
	/// </summary>
	[Fact]
	public void RightClickLocksATargetForDronesAndMissiles()
	{
		Play.Level("SystemA");
		ShipControl ship = Ship();
		PirateAI pirate = PirateNearShip(new Vector3(-120, 0, 0));
		Play.Do("rclick " + At(pirate.transform.position));
		Assert.Equal(pirate.gameObject, ship.target);
		Assert.Equal(1, Engine.Scene.Count(g => g.name == "Reticule(Clone)"));
		Play.Do("key left shift", "wait 60");
		Assert.All(GameObject.FindGameObjectsWithTag("Missle"), m => Assert.Equal(pirate.gameObject, m.GetComponent<MissileAI>().target));
	}

	/// <summary>
	/// The show output is split on newlines. Object lines must read as name, tag and position, and
	/// Drone1 and Laser must not be listed.
	/// </summary>
	[Fact]
	public void ShowListsWhatTheFrameDraws()
	{
		Play.Level("SystemA");
		Play.Do("rclick " + At(PirateNearShip(new Vector3(-120, 0, 0)).transform.position));
		var output = new System.IO.StringWriter();
		Host.Commands.Run("show", output);
		string[] lines = output.ToString().Split('\n');
		Assert.Contains(lines, l => l.StartsWith("gui "));
		Assert.Contains(lines, l => l.StartsWith("Reticule(Clone) tag Untagged at "));
		Assert.Contains(lines, l => l.StartsWith("Planet 1 tag Untagged at "));
		Assert.DoesNotContain(lines, l => l.StartsWith("Drone1 ") || l.StartsWith("Laser "));
	}

	/// <summary>
	/// Escape must stop time at scale 0 and pull the camera past z -2000. Muisc is spelled as on
	/// the game's buttons. Quit needs the Are You Sure? press before Title loads.
	/// </summary>
	[Fact]
	public void EscapePausesAndOffersQuitAndMusic()
	{
		Play.Level("SystemA");
		ShipControl ship = Ship();
		Play.Do("key escape", "wait 30");
		Assert.True(ship.paused);
		Assert.Equal(0, Time.timeScale);
		Assert.True(Camera.main.transform.position.z < -2000);
		Assert.Equal(150, Play.GuiRect("Quit").width);
		Play.Press("Mute Muisc");
		Assert.True(Named("Music Player").audio.mute);
		Assert.NotNull(Play.Gui("Unmute Muisc"));
		Play.Do("key escape", "wait");
		Assert.False(ship.paused);
		Assert.Equal(1, Time.timeScale);
		Play.Do("key escape", "wait");
		Play.Press("Quit");
		Play.Press("Are You Sure?");
		Assert.Equal("Title", Engine.LoadedLevel);
	}

	/// <summary>
	/// The camera must sit 250 units behind the ship on z. Thirty scrolls in must stop at -70, and
	/// fifty out at -360. A pirate 390 units along x must get an enabled indicator.
	/// </summary>
	[Fact]
	public void CameraFollowsZoomsAndPointsAtShipsOffScreen()
	{
		Play.Level("SystemA");
		ShipControl ship = Ship();
		Play.Do("hold w 30");
		Assert.Equal(ship.transform.position + new Vector3(0, 0, -250), Camera.main.transform.position);
		for (int i = 0; i < 30; i++) Play.Do("scroll 1");
		Assert.Equal(-70, Camera.main.GetComponent<CameraFly>().home);
		for (int i = 0; i < 50; i++) Play.Do("scroll -1");
		Assert.Equal(-360, Camera.main.GetComponent<CameraFly>().home);
		PirateNearShip(new Vector3(390, 0, 0));
		Play.Do("wait 2");
		Assert.Contains(Engine.Scene, g => g.name == "Indicator(Clone)" && g.renderer.enabled);
	}

	/// <summary>
	/// One drone must be out with the missiles so the clean-up after death covers both. The level
	/// must still be SystemA after 1 + 1 + 140 = 142 waits, and Title after 152.
	/// </summary>
	[Fact]
	public void ShipAtZeroHullExplodesAndTheGameReturnsToTitle()
	{
		Play.Level("SystemA");
		ShipControl ship = Ship();
		GUIText notification = ship.notification;
		ship.AttachDrone(-1);
		Play.Do("key space", "key left shift", "wait 30");
		Assert.Equal(1, Count("Drone"));
		ship.hitPoints = 0;
		Play.Do("wait");
		Assert.Equal(0, Count("Ship"));
		Assert.Equal("GAME OVER", notification.text);
		Play.Do("wait");
		Assert.Equal(0, Count("Missle"));
		Assert.Equal(0, Count("Drone"));
		Play.Do("wait 140");
		Assert.Equal("SystemA", Engine.LoadedLevel);
		Play.Do("wait 10");
		Assert.Equal("Title", Engine.LoadedLevel);
	}

	/// <summary>
	/// After 100 waits, Orbit 1 must have turned 2 * 360 / 300 = 2.4 degrees about z. The explosion
	/// clone must be gone within 360 waits. tranportPart is spelled as the game's class.
	/// </summary>
	[Fact]
	public void SceneryTurnsAndExplosionsFade()
	{
		Play.Level("SystemA");
		Transform orbit = Named("Orbit 1").transform, ring = Named("Atlas Station").transform.Find("Rot1");
		Vector3 planet = orbit.Find("Planet 1").position;
		Play.Do("wait 100");
		Assert.Equal(2 * 360f / 300, orbit.rotation.eulerAngles.z, 1);
		Assert.NotEqual(planet, orbit.Find("Planet 1").position);
		Assert.InRange(ring.localRotation.eulerAngles.y, 30, 31);
		Assert.NotEqual(Quaternion.identity, Named("Asteroid 1").transform.rotation);
		Assert.Equal(30, Named("Merchant").transform.Find("Model").GetComponent<tranportPart>().exhaustEmitter.emissionRate);
		Object.Instantiate(Ship().deathExplosion, Vector3.zero, Quaternion.identity);
		Play.Do("key left shift", "wait 10");
		Assert.Contains(Engine.Scene, g => g.name == "Spinner" && g.transform.localRotation.eulerAngles.z > 1);
		Play.Do("wait 350");
		Assert.DoesNotContain(Engine.Scene, g => g.name == "Explosion(Clone)");
	}

	/// <summary>
	/// The tutorial advances on tab presses, a click on the enemy, Next Step, key 5 (worth 500),
	/// key f and space. Skip must load SystemA.
	/// </summary>
	[Fact]
	public void TutorialStepsAdvanceOnTheirCuesAndEndInSystemA()
	{
		Play.Level("Tutorial");
		TutorialShipControl ship = Play.Find<TutorialShipControl>("Ship");
		Play.Do("wait");
		Assert.StartsWith("During this tutorial", ship.notification.text);
		Play.Do("key tab", "key tab");
		Assert.InRange(ship.hitPoints, 80, 81);
		Play.Do("key 2", "key tab", "key 3", "key tab", "key tab");
		Assert.Equal("An enemy ship! Left-click on it to shoot it!", ship.notification.text);
		GameObject pirate = GameObject.FindWithTag("Enemy");
		Play.Do("click " + At(pirate.transform.position));
		Assert.StartsWith("Keep shooting!", ship.notification.text);
		Play.Press("Next Step");
		Play.Do("wait");
		Assert.StartsWith("When you destroy an enemy", ship.notification.text);
		int money = ship.money;
		Play.Do("key 5");
		Assert.Equal(money + 500, ship.money);
		Play.Do("key tab", "key f");
		Assert.StartsWith("You can monitor", ship.notification.text);
		Play.Do("key 2", "key 3", "wait 410");
		Assert.StartsWith("Another enemy!", ship.notification.text);
		Assert.Equal(150, Play.GuiRect("Quit").width);
		Play.Do("key space");
		Assert.StartsWith("When Drones are active", ship.notification.text);
		Assert.NotNull(GameObject.FindWithTag("Drone"));
		Play.Do("wait 100");
		Assert.StartsWith("More enemies!", ship.notification.text);
		Play.Press("Skip");
		Assert.Equal("SystemA", Engine.LoadedLevel);
	}
}
