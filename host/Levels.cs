// The host's part of the engine: builds each level that Application.LoadLevel names from the real
// scripts, wired as their fields and messages expect. Art is blank: renderers with named blank materials.
using UnityEngine;

namespace Host
{
	/// <summary>
	/// Register puts one builder per level name into Engine.Levels, and Engine.Load runs that
	/// builder after it clears the old scene. A builder first makes the level's prefabs through
	/// Prefab, which takes each prefab tree out of the scene. It then creates the live objects and
	/// sets each script's fields by hand. Because of that, every reference a script needs must be
	/// assigned here before the first frame starts the scripts.
	/// </summary>
	public static class Levels
	{
		/// <summary>The prefabs a level keeps out of the scene.</summary>
		class Kit
		{
			/// <summary>
			/// Each of these objects has gone through Prefab and is out of the scene, so its
			/// scripts never start and never get messages. The level's scripts only reach these
			/// prefabs through the fields that the builders fill in.
			/// </summary>
			public GameObject explosion, indicator, reticule, limit, ore, missile, drone, pirate, transport;
		}

		/// <summary>
		/// Call this before the first Engine.Load. A name with no entry makes Load print that the
		/// level couldn't be loaded, and the scene stays empty. Each key must match, letter for
		/// letter, the name passed to Application.LoadLevel.
		/// </summary>
		public static void Register()
		{
			Engine.Levels["Title"] = Title;
			Engine.Levels["Intro"] = Intro;
			Engine.Levels["Tutorial"] = Tutorial;
			Engine.Levels["SystemA"] = SystemA;
		}

		/// <summary>
		/// The defaults are the tag Untagged and layer 0. Program's show lists any object whose tag
		/// is not Untagged, so giving an object a tag puts it in that output even when it has no
		/// script.
		/// </summary>
		static GameObject Make(string name, Vector3 position, string tag = "Untagged", int layer = 0)
		{
			var g = new GameObject(name);
			g.tag = tag;
			g.layer = layer;
			g.transform.position = position;
			return g;
		}

		/// <summary>
		/// The object is made at the origin and then parented. Its localPosition is set only after
		/// parenting, so the offset is measured from the parent.
		/// </summary>
		static GameObject Child(GameObject parent, string name, Vector3 localPosition)
		{
			GameObject g = Make(name, Vector3.zero);
			g.transform.parent = parent.transform;
			g.transform.localPosition = localPosition;
			return g;
		}

		/// <summary>
		/// Every call makes new Material objects through Materials, so two models never share a
		/// material instance. The order of the names is kept as the order of the renderer's
		/// material slots.
		/// </summary>
		static Renderer Model(GameObject g, params string[] materials)
		{
			var r = g.AddComponent<Renderer>();
			r.sharedMaterials = Materials(materials);
			return r;
		}

		static Material[] Materials(params string[] names)
		{
			var list = new Material[names.Length];
			for (int i = 0; i < names.Length; i++) list[i] = new Material { name = names[i] };
			return list;
		}

		/// <summary>
		/// The engine's colliders are spheres around the object's position, and this radius is what
		/// collisions, mouse picking and raycasts test against.
		/// </summary>
		static Collider Sphere(GameObject g, float radius)
		{
			var c = g.AddComponent<Collider>();
			c.radius = radius;
			return c;
		}

		/// <summary>
		/// The particle system sits on a child placed 4 units below the owner in local y. The
		/// script that receives it is given the child's emitter, not a component on its own object.
		/// </summary>
		static ParticleSystem Exhaust(GameObject g) { return Child(g, "Exhaust", new Vector3(0, -4, 0)).AddComponent<ParticleSystem>(); }

		/// <summary>
		/// The line renderer starts disabled, so no beam exists until the owning script enables it.
		/// </summary>
		static LineRenderer Laser(GameObject g)
		{
			var laser = Child(g, "Laser", Vector3.zero).AddComponent<LineRenderer>();
			laser.sharedMaterials = Materials("Laser");
			laser.enabled = false;
			return laser;
		}

		/// <summary>
		/// Returns the same object so that the call can wrap Make inline.
		/// </summary>
		static GameObject Prefab(GameObject g)
		{
			Engine.MakePrefab(g);
			return g;
		}

		/// <summary>
		/// The tag MainCamera is what Camera.main searches for. The camera looks along +z, so with
		/// z = -250 the plane z = 0 lies 250 units in front of it.
		/// </summary>
		static Camera MainCamera(float z)
		{
			GameObject g = Make("Main Camera", new Vector3(0, 0, z), "MainCamera");
			g.AddComponent<AudioSource>();
			return g.AddComponent<Camera>();
		}

		/// <summary>
		/// GUIText takes its transform position in viewport units. (0.5, 0.8) puts the text centred
		/// across the screen and 80% of the way up.
		/// </summary>
		static GUIText Notification() { return Make("Notification", new Vector3(0.5f, 0.8f, 0)).AddComponent<GUIText>(); }

		static void Title()
		{
			MainCamera(-250);
			var sun = Make("Sun", Vector3.zero).AddComponent<ParticleSystem>();
			sun.emissionRate = 100;
			// mainGUI is handed the sun's particle system directly rather than finding it.
			Make("mainGUI", Vector3.zero).AddComponent<mainGUI>().sun = sun;
		}

		static void Intro()
		{
			MainCamera(-250);
			// (0.5, 0.5) is the centre of the viewport, which is where this GUIText is drawn.
			GameObject g = Make("Intro", new Vector3(0.5f, 0.5f, 0));
			g.AddComponent<GUIText>();
			g.AddComponent<Intro>();
		}

		/// <summary>The prefabs both playable levels share, with that level's scripts.</summary>
		static Kit Prefabs<TOre, TMissile, TDrone, TDroneGUI, TPirate, TPirateGUI>()
			where TOre : MonoBehaviour, new() where TMissile : MonoBehaviour, new()
			where TDrone : MonoBehaviour, new() where TDroneGUI : MonoBehaviour, new()
			where TPirate : MonoBehaviour, new() where TPirateGUI : MonoBehaviour, new()
		{
			var kit = new Kit();
			kit.explosion = Prefab(Make("Explosion", Vector3.zero));
			kit.explosion.AddComponent<ParticleSystem>();
			kit.explosion.AddComponent<explosionDestroy>();
			kit.indicator = Prefab(Make("Indicator", Vector3.zero));
			Model(kit.indicator, "Indicator");
			kit.reticule = Prefab(Make("Reticule", Vector3.zero));
			Model(kit.reticule, "Reticule");
			kit.limit = Prefab(Make("VectorLimit", Vector3.zero));
			Model(kit.limit, "Limit");

			kit.ore = Prefab(Make("Floratite", Vector3.zero, "Flouratite"));
			Model(kit.ore, "Floratite");
			Sphere(kit.ore, 1.5f);
			kit.ore.AddComponent<Rigidbody>();
			kit.ore.AddComponent<TOre>();

			kit.missile = Prefab(Make("Missile", Vector3.zero, "Missle"));
			Sphere(kit.missile, 1.5f).enabled = false;
			kit.missile.AddComponent<Rigidbody>();
			dynamic missile = kit.missile.AddComponent<TMissile>();
			missile.exhaustEmitter = Exhaust(kit.missile);
			missile.deathExplosion = kit.explosion;
			GameObject spinner = Child(kit.missile, "Spinner", Vector3.zero);
			Model(spinner, "Missile");
			spinner.AddComponent<rotMissle>();

			kit.drone = Prefab(Make("Drone", Vector3.zero, "Drone"));
			Model(kit.drone, "Fighter", "Fighter Level");
			Sphere(kit.drone, 2);
			kit.drone.AddComponent<Rigidbody>();
			dynamic drone = kit.drone.AddComponent<TDrone>();
			drone.exhaustEmitter = Exhaust(kit.drone);
			drone.deathExplosion = kit.explosion;
			drone.droneIndicator = kit.indicator;
			drone.laser = Laser(kit.drone);
			kit.drone.AddComponent<TDroneGUI>();

			kit.pirate = Prefab(Pirate<TPirate, TPirateGUI>(kit, Vector3.zero));

			kit.transport = Prefab(Make("Transport", Vector3.zero));
			GameObject model = Child(kit.transport, "Model", Vector3.zero);
			Model(model, "Transport");
			model.AddComponent<tranportPart>().exhaustEmitter = Exhaust(model);
			return kit;
		}

		/// <summary>
		/// Builds both the pirate prefab, placed at the origin, and each live pirate in SystemA.
		/// Every call gives the pirate its own exhaust and laser children, while the ore,
		/// explosion, reticule and indicator come from the shared kit. Pirates use layer 9, the
		/// same layer the merchant uses.
		/// </summary>
		static GameObject Pirate<TPirate, TPirateGUI>(Kit kit, Vector3 position) where TPirate : MonoBehaviour, new() where TPirateGUI : MonoBehaviour, new()
		{
			GameObject g = Make("Pirate", position, "Enemy", 9);
			Model(g, "Pirate", "Pirate High");
			Sphere(g, 5);
			g.AddComponent<Rigidbody>();
			// TPirate is only known as a MonoBehaviour, so its fields are bound at run time. A
			// field missing from that script throws a RuntimeBinderException while the level is
			// being built.
			dynamic ai = g.AddComponent<TPirate>();
			ai.Flouratite = kit.ore;
			ai.deathExplosion = kit.explosion;
			ai.exhaustEmitter = Exhaust(g);
			ai.targetReticule = kit.reticule;
			ai.enemyIndicator = kit.indicator;
			ai.laser = Laser(g);
			g.AddComponent<TPirateGUI>();
			return g;
		}

		/// <summary>The player's ship, wired as in both playable levels; the level adds its GUI script.</summary>
		static dynamic Ship<TControl>(Kit kit, Vector3 position, GUIText notification, out GameObject ship, out GameObject shields) where TControl : MonoBehaviour, new()
		{
			ship = Make("Ship", position, "Ship");
			Model(ship, "Ship");
			Sphere(ship, 5);
			ship.AddComponent<Rigidbody>();
			ship.AddComponent<AudioSource>();
			// dynamic is used because TControl is generic. The field names below are resolved when
			// the level loads, not when it compiles.
			dynamic control = ship.AddComponent<TControl>();
			control.vectorLimit = kit.limit;
			control.exhaustEmitter = Exhaust(ship);
			control.pirateShip = kit.pirate;
			control.transportShip = kit.transport;
			control.fighterDrone = kit.drone;
			// Drone1 and Drone2 sit 10 units to the left and right of the ship and 3.5 units up.
			// They carry models only, with no script of their own.
			GameObject drone1 = Child(ship, "Drone1", new Vector3(-10, 3.5f, 0)), drone2 = Child(ship, "Drone2", new Vector3(10, 3.5f, 0));
			Model(drone1, "Fighter", "Fighter Level");
			Model(drone2, "Fighter", "Fighter Level");
			control.drone1 = drone1;
			control.drone2 = drone2;
			// The shields child goes back to the caller through the out parameter, because the
			// level's GUI script needs it and that script is only added after this method returns.
			shields = Child(ship, "Shields", Vector3.zero);
			Model(shields, "Shields");
			control.notification = notification;
			control.laser = Laser(ship);
			control.deathExplosion = kit.explosion;
			control.missile = kit.missile;
			// The caller assigns this dynamic value to a typed variable, which converts it at run
			// time to TControl.
			return control;
		}

		static void Tutorial()
		{
			// This camera is closer to the scene than in the other levels: 160 units back instead
			// of 250.
			Camera camera = MainCamera(-160);
			GUIText notification = Notification();
			Kit kit = Prefabs<TutorialFlouritite, TutorialMissileAI, TutorialDroneAI, TutorialDroneGUI, TutorialPirateAI, TutorialPirateGUI>();
			GameObject ship, shields;
			TutorialShipControl control = Ship<TutorialShipControl>(kit, Vector3.zero, notification, out ship, out shields);
			var gui = ship.AddComponent<TutorialShipGUI>();
			// The tutorial starts with every system off; its steps have the player switch them on.
			gui.fighterRegenBool = gui.healthRegenBool = gui.shieldsRegenBool = gui.gunRegenBool = false;
			gui.control = control;
			gui.shields = shields;
			// The control script and the GUI script each hold a reference to the other, so both
			// links are set before the first frame.
			control.GUIscript = gui;
			var fly = camera.gameObject.AddComponent<TutorialCameraFly>();
			fly.playership = ship;
			fly.shipScript = control;
		}

		static void SystemA()
		{
			Camera camera = MainCamera(-250);
			// Only CameraFly receives this music object, through musicPlayer.
			GameObject music = Make("Music Player", Vector3.zero);
			music.AddComponent<AudioSource>();
			GUIText notification = Notification();
			Kit kit = Prefabs<flourititeDestroy, MissileAI, DroneAI, droneGUI, PirateAI, pirateGUI>();
			// The same array goes to the drone prefab's DroneAI and to ShipControl, so both hold
			// the same four Material instances.
			Material[] fighterLevels = Materials("Fighter Level 0", "Fighter Level 1", "Fighter Level 2", "Fighter Level 3");
			// These seven materials are shared by the pirate prefab and by each of the three live
			// pirates.
			Material[] pirateLevels = Materials("High 0", "High 1", "High 2", "High 3", "High 4", "High 5", "High 6");
			kit.drone.GetComponent<DroneAI>().droneLevelMaterials = fighterLevels;
			// droneGUI is pointed at the drone prefab's own transform.
			kit.drone.GetComponent<droneGUI>().ship = kit.drone.transform;
			kit.pirate.GetComponent<PirateAI>().levelMaterials = pirateLevels;

			// The sun is tagged Sun and put on layer 10, with a collider of radius 150.
			GameObject sun = Make("Sun", Vector3.zero, "Sun", 10);
			Model(sun, "Sun");
			Sphere(sun, 150);

			var planets = new GameObject[6];
			for (int i = 0; i < planets.Length; i++)
			{
				// Each planet is a child of its own orbit object. For orbit i, the time is 300 +
				// 100i, the seed is 60i and the offset along x is 600 + 250i. So i = 0 gives 300,
				// 0 and 600, and i = 5 gives 800, 300 and 1850.
				var orbit = Make("Orbit " + (i + 1), Vector3.zero).AddComponent<planetRotation>();
				orbit.timeForOneRotation = 300 + 100 * i;
				orbit.seedRotationPositon = 60 * i;
				planets[i] = Child(orbit.gameObject, "Planet " + (i + 1), new Vector3(600 + 250 * i, 0, 0));
				Model(planets[i], "Planet");
			}

			for (int i = 0; i < 4; i++)
			{
				// The four asteroids sit at y = 900, at x = -1500, -500, 500 and 1500.
				GameObject rock = Make("Asteroid " + (i + 1), new Vector3(-1500 + 1000 * i, 900, 0));
				Model(rock, "Asteroid");
				rock.AddComponent<randRotation>();
			}
			GameObject station = Make("Atlas Station", new Vector3(1400, -1400, 0));
			station.AddComponent<rotAtlas>();
			// rotAtlas is on the station object, and each of its three ring children carries the
			// Station material.
			foreach (string ring in new[] { "Rot1", "Rot2", "Rot3" }) Model(Child(station, ring, Vector3.zero), "Station");

			GameObject ship, shields;
			// The player starts 400 units below the sun.
			ShipControl control = Ship<ShipControl>(kit, new Vector3(0, -400, 0), notification, out ship, out shields);
			control.droneLevelMaterials = fighterLevels;
			var gui = ship.AddComponent<shipGUI>();
			gui.ship = ship;
			gui.shields = shields;
			// shipGUI and ShipControl are linked both ways before the first frame, just as in the
			// tutorial.
			control.GUI = gui;

			// The merchant's renderer and collider sit on the merchant itself. It goes on layer 9
			// with the pirates.
			GameObject merchant = Make("Merchant", Vector3.zero, "Merchant", 9);
			Model(merchant, "Transport");
			Sphere(merchant, 8);
			merchant.AddComponent<Rigidbody>();
			var trader = merchant.AddComponent<MerchantAI>();
			trader.planets = planets;
			trader.Flouratite = kit.ore;
			trader.exhaustEmitter = Exhaust(merchant);
			trader.deathExplosion = kit.explosion;
			trader.targetReticule = kit.reticule;
			trader.merchantIndicator = kit.indicator;
			merchant.AddComponent<transportGUI>().ship = merchant.transform;
			// This child carries the tranportPart and its own exhaust, which is a second emitter
			// besides the one that MerchantAI receives.
			GameObject model = Child(merchant, "Model", Vector3.zero);
			model.AddComponent<tranportPart>().exhaustEmitter = Exhaust(model);

			foreach (Vector3 at in new[] { new Vector3(900, -500, 0), new Vector3(-900, -500, 0), new Vector3(0, -1300, 0) })
				Pirate<PirateAI, pirateGUI>(kit, at).GetComponent<PirateAI>().levelMaterials = pirateLevels;

			var fly = camera.gameObject.AddComponent<CameraFly>();
			fly.playership = ship;
			fly.musicPlayer = music;
			fly.shipScript = control;
		}
	}
}
