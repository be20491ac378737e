/*
 * Does Unity's part for the game: builds the scene, runs each component's Awake once, then, each
 * frame, every Update and every OnGUI with a Repaint event. It plays the commands read from
 * standard input, one a line:
 *   wait S                 runs S seconds of frames
 *   tap X Y                touches X, Y for a frame and lifts the touch on the next
 *   flick X1 Y1 X2 Y2      touches the first point, moves to the second and lifts there
 *   back                   presses the back key for a frame
 *   show                   prints the last frame's screen, a line a draw
 * X and Y are screen pixels from the top left, the game's own on the 480x800 screen. A line that
 * starts with # is a comment. The run ends at the end of the input or when the game quits.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;

public class Host {
	public const float FRAME = 1f / 60;
	static List<Component> s_components;

	public static void Main () {
		scene();
		run(Console.In);
	}

	// The sound manager comes first, so that its Awake claims the shared instance.
	public static void scene () {
		GameObject sound = new GameObject("SoundManager");
		for (int i = 0; i < 3; i++) {
			sound.AddComponent<AudioSource>();
		}
		sound.AddComponent<SoundManager>();
		GameObject camera = new GameObject("Main Camera");
		camera.AddComponent<Camera>();
		camera.AddComponent<p_game>();
		camera.AddComponent<GoogleAdScript>();
		s_components = new List<Component>(sound.GetComponents<Component>());
		s_components.AddRange(camera.GetComponents<Component>());
		call("Awake");
	}

	static void call (string method) {
		foreach (Component c in s_components) {
			MethodInfo m = c.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (m != null) {
				m.Invoke(c, null);
			}
		}
	}

	public static void frame () {
		if (Application.isQuit) {
			return;
		}
		Time.deltaTime = FRAME;
		Time.time += FRAME;
		call("Update");
		GUI.draws.Clear();
		Event.current = new Event { type = EventType.Repaint };
		call("OnGUI");
	}

	public static void wait (float seconds) {
		for (int i = (int)Math.Round(seconds / FRAME); i > 0; i--) {
			frame();
		}
	}

	public static void touch (TouchPhase phase, float x, float y) {
		Input.touches = new Touch[] { new Touch { phase = phase, position = new Vector2(x, Screen.height - y) } };
		frame();
		Input.touches = new Touch[0];
	}

	public static void tap (float x, float y) {
		touch(TouchPhase.Began, x, y);
		touch(TouchPhase.Ended, x, y);
	}

	public static void flick (float x1, float y1, float x2, float y2) {
		touch(TouchPhase.Began, x1, y1);
		touch(TouchPhase.Moved, x2, y2);
		touch(TouchPhase.Ended, x2, y2);
	}

	public static void back () {
		Input.keyDown = KeyCode.Escape;
		frame();
		Input.keyDown = KeyCode.None;
	}

	public static void show () {
		Console.WriteLine("screen at " + f(Time.time) + " s:");
		foreach (GUI.Draw d in GUI.draws) {
			string line = "  " + d.texture + " " + f(d.rect.x) + "," + f(d.rect.y) + " " + f(d.rect.width) + "x" + f(d.rect.height);
			if (d.color.a < 1) {
				line += " alpha " + f(d.color.a);
			}
			if (d.src.x != 0 || d.src.y != 0 || d.src.width != 1 || d.src.height != 1) {
				line += " cut " + f(d.src.x) + "," + f(d.src.y) + " " + f(d.src.width) + "x" + f(d.src.height);
			}
			if (d.angle != 0) {
				line += " turned " + f(d.angle);
			}
			Console.WriteLine(line);
		}
	}

	static string f (float v) {
		return v.ToString("0.##", CultureInfo.InvariantCulture);
	}

	public static void run (TextReader input) {
		string line;
		while (!Application.isQuit && (line = input.ReadLine()) != null) {
			string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (w.Length == 0 || w[0].StartsWith("#")) {
				continue;
			}
			float[] n = Array.ConvertAll(w[1..], s => float.Parse(s, CultureInfo.InvariantCulture));
			switch (w[0]) {
			case "wait": wait(n[0]); break;
			case "tap": tap(n[0], n[1]); break;
			case "flick": flick(n[0], n[1], n[2], n[3]); break;
			case "back": back(); break;
			case "show": show(); break;
			default: Console.WriteLine("unknown command: " + line); break;
			}
		}
	}
}
