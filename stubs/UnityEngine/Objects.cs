/*
 * Stands in for the Unity engine, which can't be had here: the object model (objects, components,
 * game objects, the camera), textures and sounds read from a Resources folder next to the running
 * program, and audio sources that print what they play. Only the members the game calls are here;
 * the host that builds the scene and runs the frames does the rest of Unity's part.
 */
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine {
	public class Object {
		public string name;

		public static Object Instantiate (Object original) {
			if (original == null) {
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			return (Object)original.MemberwiseClone();
		}

		// This stand-in has one scene, so every object lives as long as the run.
		public static void DontDestroyOnLoad (Object target) {
		}
	}

	public class Component : Object {
		public GameObject gameObject;

		public T[] GetComponents<T> () {
			return gameObject.GetComponents<T>();
		}
	}

	public class Behaviour : Component {
	}

	public class MonoBehaviour : Behaviour {
		public static void print (object message) {
			Debug.Log(message);
		}
	}

	public class GameObject : Object {
		List<Component> m_components = new List<Component>();

		public GameObject (string name) {
			this.name = name;
		}

		public T AddComponent<T> () where T : Component, new() {
			T c = new T();
			c.gameObject = this;
			m_components.Add(c);
			return c;
		}

		public T GetComponent<T> () {
			T[] all = GetComponents<T>();
			return all.Length > 0 ? all[0] : default(T);
		}

		public T[] GetComponents<T> () {
			List<T> found = new List<T>();
			foreach (Component c in m_components) {
				if (c is T t) {
					found.Add(t);
				}
			}
			return found.ToArray();
		}
	}

	public class Camera : Behaviour {
		public static Camera main;
		public Color backgroundColor;

		// The scene has one camera, so the last one made is the main one.
		public Camera () {
			main = this;
		}
	}

	public class Texture : Object {
		public int width;
		public int height;
	}

	public class Texture2D : Texture {
		public static readonly Texture2D whiteTexture = new Texture2D { name = "white", width = 1, height = 1 };
	}

	public class AudioClip : Object {
	}

	public class AudioSource : Behaviour {
		public AudioClip clip;
		public bool loop;

		public void Play () {
			Console.WriteLine("play " + line());
		}

		public void Stop () {
			Console.WriteLine("stop " + line());
		}

		string line () {
			int track = Array.IndexOf(gameObject.GetComponents<AudioSource>(), this);
			return (clip == null ? "nothing" : clip.name) + " on track " + track + (loop ? ", looping" : "");
		}
	}

	// No bundle file is read here: a bundle holds the same assets as the Resources folder.
	public class AssetBundle : Object {
		public Object Load (string name, Type type) {
			return Resources.Load(name, type);
		}
	}

	public class Resources {
		public static Object Load (string path) {
			return Load(path, typeof(Object));
		}

		// path.png is a Texture sized as its PNG header says, path.wav an AudioClip.
		public static Object Load (string path, Type type) {
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
			Object asset = null;
			if (File.Exists(file + ".png")) {
				byte[] head = new byte[24];
				using (FileStream f = File.OpenRead(file + ".png")) {
					f.ReadExactly(head);
				}
				asset = new Texture { width = BinaryPrimitives.ReadInt32BigEndian(head.AsSpan(16)), height = BinaryPrimitives.ReadInt32BigEndian(head.AsSpan(20)) };
			} else if (File.Exists(file + ".wav")) {
				asset = new AudioClip();
			}
			if (asset == null || !type.IsInstanceOfType(asset)) {
				return null;
			}
			asset.name = path;
			return asset;
		}

		public static void UnloadUnusedAssets () {
		}
	}
}
