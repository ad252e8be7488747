// The start: builds the level named on the command line (Title by default) and plays frames from typed
// commands, one a line on standard input, until end of input or Application.Quit.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Host
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			// This must run before Engine.Load, or the level name has no builder.
			Levels.Register();
			Engine.Load(args.Length > 0 ? args[0] : "Title");
			string line;
			while (!Engine.QuitRequested && (line = Console.ReadLine()) != null) Commands.Run(line, Console.Out);
		}
	}

	public static class Commands
	{
		static void Frames(int n)
		{
			// Stops early once a script calls Application.Quit. A level requested with LoadLevel
			// is built inside one of these frames.
			for (int i = 0; i < n && !Engine.QuitRequested; i++) Engine.Frame();
		}

		/// <summary>Top-left screen pixels, as show prints them, to the engine's bottom-left origin.</summary>
		static void Point(string x, string y)
		{
			// The y value is flipped. At the default height of 900, show's y = 100 becomes 800
			// from the bottom.
			Engine.Pointer = new Vector3(float.Parse(x, CultureInfo.InvariantCulture), Screen.height - float.Parse(y, CultureInfo.InvariantCulture), 0);
		}

		static void Click(int button, string x, string y)
		{
			// The pointer is settled for one frame first. The press frame then reads as
			// GetMouseButtonDown and the release frame as GetMouseButtonUp, because each one
			// differs from the previous frame's buttons.
			Point(x, y);
			Frames(1);
			Engine.Buttons[button] = true;
			Frames(1);
			Engine.Buttons[button] = false;
			Frames(1);
		}

		static void Hold(string key, int frames)
		{
			// GetKeyDown is true only on the first held frame. The extra frame after release lets
			// scripts see the key go up.
			Engine.Keys.Add(key);
			Frames(frames);
			Engine.Keys.Remove(key);
			Frames(1);
		}

		public static void Run(string line, TextWriter output)
		{
			// A null separator array splits on any whitespace, so runs of spaces or tabs count as
			// one break.
			string[] w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			if (w.Length == 0) return;
			string rest = string.Join(" ", w.Skip(1));
			switch (w[0])
			{
				case "wait": Frames(w.Length > 1 ? int.Parse(w[1]) : 1); break;
				case "key": Hold(rest, 1); break;
				// The key name may contain spaces and the last word is the frame count. For
				// example, "hold left shift 10" holds "left shift" for 10 frames.
				case "hold": Hold(string.Join(" ", w.Skip(1).Take(w.Length - 2)), int.Parse(w[w.Length - 1])); break;
				case "move": Point(w[1], w[2]); Frames(1); break;
				case "click": Click(0, w[1], w[2]); break;
				case "rclick": Click(1, w[1], w[2]); break;
				case "drag":
					Point(w[1], w[2]);
					Engine.Buttons[0] = true;
					Frames(1);
					Point(w[3], w[4]);
					Frames(1);
					Engine.Buttons[0] = false;
					Frames(1);
					break;
				case "scroll":
					Engine.Scroll = float.Parse(w[1], CultureInfo.InvariantCulture);
					Frames(1);
					Engine.Scroll = 0;
					break;
				case "screen": Screen.SetResolution(int.Parse(w[1]), int.Parse(w[2]), false); break;
				case "show": Show(output); break;
				default: output.WriteLine("unknown command: " + line); break;
			}
		}

		static string Screen2D(Vector3 world)
		{
			Camera cam = Camera.main;
			Vector3 s = cam == null ? Vector3.zero : cam.WorldToScreenPoint(world);
			// A point at or behind the camera has no screen position, so nothing is added.
			if (s.z <= 0) return "";
			// Flips y back to a top-left origin, so these numbers can be fed straight to click or
			// move.
			return string.Format(CultureInfo.InvariantCulture, " screen ({0:0}, {1:0})", s.x, Screen.height - s.y);
		}

		/// <summary>What the last frame showed: GUI calls, GUITexts and the scene objects with a tag or a script.</summary>
		static void Show(TextWriter output)
		{
			// Newlines are escaped so that each GUI call stays on one output line.
			foreach (GuiCall call in Engine.Gui) output.WriteLine("gui " + call.Kind + " " + call.Rect + " \"" + call.Text.Replace("\n", "\\n") + "\"");
			foreach (GameObject g in Engine.Scene)
			{
				GUIText text = g.guiText;
				if (text != null) output.WriteLine(string.Format(CultureInfo.InvariantCulture, "text \"{0}\" alpha {1:0.00}", text.text.Replace("\n", "\\n"), text.material.color.a));
			}
			foreach (GameObject g in Engine.Scene)
				if (g.tag != "Untagged" || g.GetComponent<MonoBehaviour>() != null || (g.renderer != null && g.renderer.enabled))
					output.WriteLine(g.name + " tag " + g.tag + " at " + g.transform.position + " rot " + g.transform.rotation.eulerAngles + Screen2D(g.transform.position));
		}
	}
}
