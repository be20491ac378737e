/*
 * Stands in for the Unity engine, which can't be had here: time, input, screen, application,
 * debug log, vibration, saved preferences and the immediate-mode GUI. The host sets the time, the
 * touches, the keys and the screen size for each frame; what the GUI draws in a frame is kept in
 * GUI.draws, which is the screen.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine {
	public struct Color {
		public float r, g, b, a;

		public Color (float r, float g, float b, float a) {
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static Color black { get { return new Color(0, 0, 0, 1); } }
		public static Color white { get { return new Color(1, 1, 1, 1); } }
	}

	public struct Rect {
		public float x, y, width, height;

		public Rect (float x, float y, float width, float height) {
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}
	}

	public struct Vector2 {
		public float x, y;

		public Vector2 (float x, float y) {
			this.x = x;
			this.y = y;
		}

		public static Vector2 zero { get { return new Vector2(0, 0); } }

		public static float Distance (Vector2 a, Vector2 b) {
			return (float)Math.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y));
		}
	}

	public class Mathf {
		public static float Sin (float f) {
			return (float)Math.Sin(f);
		}

		public static float Abs (float f) {
			return Math.Abs(f);
		}
	}

	public class Time {
		public static float deltaTime;
		public static float time;
	}

	public enum SystemLanguage { English, Japanese }

	public class Application {
		// Raised by Quit: the host ends the run.
		public static bool isQuit;

		public static SystemLanguage systemLanguage {
			get { return CultureInfo.CurrentCulture.TwoLetterISOLanguageName == "ja" ? SystemLanguage.Japanese : SystemLanguage.English; }
		}

		public static void OpenURL (string url) {
			Console.WriteLine("open " + url);
		}

		public static void Quit () {
			Console.WriteLine("quit");
			isQuit = true;
		}
	}

	public class SleepTimeout {
		public const int NeverSleep = -1;
	}

	public class Screen {
		public static int width = 480;
		public static int height = 800;
		public static int sleepTimeout;
	}

	public class Debug {
		public static bool isDebugBuild { get { return false; } }

		public static void Log (object message) {
			Console.WriteLine(message);
		}

		public static void LogError (object message) {
			Console.WriteLine(message);
		}
	}

	public class Handheld {
		public static void Vibrate () {
			Console.WriteLine("vibrate");
		}
	}

	public enum KeyCode { None, Escape }

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch {
		public Vector2 position;
		public TouchPhase phase;
	}

	public class Input {
		public static Touch[] touches = new Touch[0];
		// The key pressed in this frame.
		public static KeyCode keyDown;

		public static int touchCount { get { return touches.Length; } }

		public static Touch GetTouch (int index) {
			return touches[index];
		}

		public static bool GetKeyDown (KeyCode key) {
			return keyDown == key;
		}
	}

	// The ints live in a file in the working directory: read at first use, written by Save.
	public class PlayerPrefs {
		const string FILE = "PlayerPrefs.txt";
		static Dictionary<string, int> s_ints;

		static Dictionary<string, int> ints () {
			if (s_ints == null) {
				s_ints = new Dictionary<string, int>();
				if (File.Exists(FILE)) {
					foreach (string line in File.ReadAllLines(FILE)) {
						string[] kv = line.Split('=');
						s_ints[kv[0]] = int.Parse(kv[1]);
					}
				}
			}
			return s_ints;
		}

		public static void SetInt (string key, int value) {
			ints()[key] = value;
		}

		public static int GetInt (string key) {
			int value;
			ints().TryGetValue(key, out value);
			return value;
		}

		public static bool HasKey (string key) {
			return ints().ContainsKey(key);
		}

		public static void Save () {
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, int> kv in ints()) {
				lines.Add(kv.Key + "=" + kv.Value);
			}
			File.WriteAllLines(FILE, lines);
		}
	}

	public enum EventType { Repaint }

	public class Event {
		public static Event current;
		public EventType type;
	}

	public class GUI {
		// One draw of a texture: where on the device screen, its tint, the part of the texture
		// (0 to 1, from the bottom left) and the turn around its pivot in degrees.
		public class Draw {
			public string texture;
			public Rect rect;
			public Color color;
			public Rect src;
			public float angle;
		}

		public static Color color = Color.white;
		public static List<Draw> draws = new List<Draw>();

		public static void DrawTexture (Rect position, Texture image) {
			DrawTextureWithTexCoords(position, image, new Rect(0, 0, 1, 1));
		}

		public static void DrawTextureWithTexCoords (Rect position, Texture image, Rect texCoords) {
			draws.Add(new Draw { texture = image.name, rect = position, color = color, src = texCoords, angle = GUIUtility.s_angle });
		}
	}

	public class GUIUtility {
		internal static float s_angle;

		public static void RotateAroundPivot (float angle, Vector2 pivotPoint) {
			s_angle += angle;
		}
	}
}
