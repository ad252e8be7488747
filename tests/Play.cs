using System.Collections.Generic;
using Host;
using UnityEngine;
using Xunit;

/// <summary>A test played through a level; it fails when a script threw.</summary>
public abstract class GameTest : System.IDisposable
{
	public void Dispose() { Assert.True(Engine.Errors.Count == 0, string.Join("\n", Engine.Errors)); }

	protected static int Count(string tag) { return GameObject.FindGameObjectsWithTag(tag).Length; }
	protected static ShipControl Ship() { return Play.Find<ShipControl>("Ship"); }

	protected static PirateAI PirateNearShip(Vector3 offset)
	{
		PirateAI pirate = Play.Find<PirateAI>("Enemy");
		pirate.transform.position = Ship().transform.position + offset;
		return pirate;
	}

	/// <summary>A piece of the level's Floratite, as a dying pirate drops it.</summary>
	protected static void DropOre(Vector3 position)
	{
		Object.Instantiate(Ship().pirateShip.GetComponent<PirateAI>().Flouratite, position, Quaternion.identity);
	}

	/// <summary>Screen pixels (top-left origin) of a world point, as show prints them.</summary>
	protected static string At(Vector3 world)
	{
		Vector3 s = Camera.main.WorldToScreenPoint(world);
		return (int)s.x + " " + (int)(Screen.height - s.y);
	}
}

/// <summary>Starts a level from host/'s builders and drives it with the host's typed commands.</summary>
static class Play
{
	public static readonly List<string> Lines = new List<string>();

	public static void Level(string name)
	{
		Levels.Register();
		Engine.Output = Lines.Add;
		Lines.Clear();
		Engine.Errors.Clear();
		Engine.QuitRequested = false;
		Engine.Keys.Clear();
		Screen.SetResolution(1600, 900, false);
		Time.timeScale = 1;
		Random.seed = 7;
		Engine.Load(name);
		Engine.Frame();
	}

	public static void Do(params string[] commands)
	{
		foreach (string c in commands) Commands.Run(c, System.IO.TextWriter.Null);
	}

	public static T Find<T>(string tag) where T : Component { return GameObject.FindWithTag(tag).GetComponent<T>(); }

	/// <summary>The text of the last frame's GUI call that starts with the given text, or null.</summary>
	public static string Gui(string start)
	{
		foreach (GuiCall c in Engine.Gui) if (c.Text.StartsWith(start)) return c.Text;
		return null;
	}

	public static Rect GuiRect(string start)
	{
		foreach (GuiCall c in Engine.Gui) if (c.Text.StartsWith(start)) return c.Rect;
		throw new KeyNotFoundException(start);
	}

	/// <summary>Clicks the centre of the GUI call that starts with the given text, and lets a frame pass.</summary>
	public static void Press(string start)
	{
		Rect r = GuiRect(start);
		Do($"click {(int)(r.x + r.width / 2)} {(int)(r.y + r.height / 2)}", "wait");
	}
}
