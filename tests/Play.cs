/*
 * Starts the game as the example host does, from fresh statics as a new process would, and reads
 * what it draws (the screen), prints and saves. The tests run one at a time: the game keeps its
 * state in statics.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class Play {
	static StringWriter s_out;

	// Every static field of the game, the stand-ins and the host, as a new process has it.
	static readonly List<(FieldInfo, object)> s_first = new[] { typeof(p_game), typeof(Camera), typeof(GoogleMobileAds.Api.BannerView), typeof(Host) }
		.SelectMany(r => r.Assembly.GetTypes()).Where(t => !t.ContainsGenericParameters)
		.SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
		.Where(f => !f.IsLiteral && !f.IsInitOnly).Select(f => (f, f.GetValue(null))).ToList();

	// A restart keeps the saved records; a clean start has none.
	public static void start (bool clean = true, int width = 480, int height = 800) {
		if (clean) {
			File.Delete("PlayerPrefs.txt");
		}
		foreach ((FieldInfo f, object v) in s_first) {
			f.SetValue(null, v is Array a ? a.Clone() : v is IList ? Activator.CreateInstance(v.GetType()) : v);
		}
		Screen.width = width;
		Screen.height = height;
		s_out = new StringWriter();
		Console.SetOut(s_out);
		Host.scene();
	}

	// What was printed since the last call.
	public static string said () {
		string s = s_out.ToString();
		s_out.GetStringBuilder().Clear();
		return s;
	}

	public static List<GUI.Draw> drawn (string texture) {
		return GUI.draws.Where(d => d.texture == texture).ToList();
	}

	public static bool shows (string texture) {
		return GUI.draws.Any(d => d.texture == texture);
	}

	// Runs frames until the condition holds, failing after the given seconds.
	public static void until (Func<bool> done, float seconds = 10) {
		for (float t = 0; !done(); t += Host.FRAME) {
			Assert.True(t < seconds, "waited " + seconds + " s in vain");
			Host.frame();
		}
	}

	// The number drawn with a strip of digit glyphs in the row whose top is y, between left and
	// right.
	public static int number (string texture, int glyphs, float y, float left = 0, float right = 480) {
		string digits = "";
		foreach (GUI.Draw d in drawn(texture).Where(d => d.rect.y == y && d.rect.x >= left && d.rect.x < right).OrderBy(d => d.rect.x)) {
			digits += (int)Math.Round(d.src.x * glyphs);
		}
		return int.Parse(digits);
	}

	// Centre of the first draw of a texture, or NaN.
	public static float x (string texture) {
		GUI.Draw d = drawn(texture).FirstOrDefault();
		return d == null ? float.NaN : d.rect.x + d.rect.width / 2;
	}

	public static float y (string texture) {
		GUI.Draw d = drawn(texture).FirstOrDefault();
		return d == null ? float.NaN : d.rect.y + d.rect.height / 2;
	}

	// Taps when the swinging pan will be, on the next frame, at a distance from the centre that
	// `at` accepts, as a player times a throw.
	public static void throwWhen (Func<float, bool> at) {
		float last = float.NaN;
		until(() => {
			float now = x("i_flypan0");
			bool ready = now != last && at(Math.Abs(2 * now - last - 240));
			last = now;
			return ready;
		});
		Host.tap(240, 400);
	}

	// While the tower's top stands at the centre: a just fit, a landing, a slip off and a fall off.
	public static void just () {
		throwWhen(d => d < 3);
	}

	public static void land () {
		throwWhen(d => d > 15 && d < 30);
	}

	public static void slip () {
		throwWhen(d => d > 65 && d < 95);
	}

	public static void fall () {
		throwWhen(d => d > 115);
	}

	// How far the hopping pan has sunk below the dead line's place, whatever the camera.
	public static float sink () {
		return y("i_flypan0") - y("i_lin_dead");
	}

	// From a new start, plays hopping and launches the ham.
	public static void hop () {
		menu();
		Host.tap(240, 510);
		Host.wait(3);
		Host.tap(240, 400);
	}

	public static void menu (bool clean = true) {
		start(clean);
		Host.wait(2);
	}
}
